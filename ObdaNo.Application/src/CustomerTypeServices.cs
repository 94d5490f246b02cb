/*
 * Manages customer types through localized reads, paged sync, and create, update and delete
 * operations that each pass a permission check for the customer-type function first. Create and
 * UpdateX share Valid, which runs that check and then requires a non-blank TypeCode and TypeName;
 * both also keep TypeCode unique across rows. Rows that IsBuildInType reports as built-in cannot
 * be updated or deleted. Successful writes stamp the user and time and then record an audit entry
 * through sysLogServices.
 */
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.Localization;
using ObdaNo.Domain.Shared;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Application
{
    public class CustomerTypeServices : BaseServices<CustomerType>, ICustomerTypeServices
    {
        private readonly ICommonServices commonServices;
        private readonly ISysOperatorPowerServices sysOperatorPowerServices;
        private readonly ISysLogServices sysLogServices;

        public CustomerTypeServices(ICustomerTypeRepository customerTypeRepository, ICommonServices commonServices, ISysOperatorPowerServices sysOperatorPowerServices, ISysLogServices sysLogServices) : base(customerTypeRepository)
        {
            this.commonServices = commonServices;
            this.sysOperatorPowerServices = sysOperatorPowerServices;
            this.sysLogServices = sysLogServices;
        }

        /// <summary>
        /// Returns all rows ordered by Id, 500 per page by default.
        /// </summary>
        public async Task<ResultDto<PageModel<CustomerType>>> SyncData(int pageIndex, int pageSize = 500)
        {
            var pageModel = await QueryPage(null, pageIndex, pageSize, "Id");
            return Success(pageModel);
        }

        public async Task<ResultDto<List<CustomerType>>> ReadAll()
        {
            var CustomerTypes = await Query();
            foreach (var item in CustomerTypes)
            {
                // TypeName is replaced by its localized text on the returned entities, so callers
                // see translated names rather than the stored key.
                item.TypeName = L.Text[item.TypeName];
            }
            return Success(CustomerTypes);
        }

        public async Task<ResultDto<CustomerType>> Read(int id)
        {
            var customerType = await QueryById(id);
            // A missing id yields a success result with null data; Delete relies on that null to
            // report its own failure.
            if (customerType != null)
                customerType.TypeName = L.Text[customerType.TypeName];
            return Success(customerType);
        }

        #region 本地方法

        private async Task<ResultDto<int>> CheckPower()
        {
            // Permission is checked against the customer-type function with an empty second
            // argument, and any failure errors are carried over into an int-typed result.
            var checkResult = await sysOperatorPowerServices.CheckPower(SysFunctionsConsts.客户类型, "");

            return !checkResult.Succeeded ? Fail<int>(checkResult.Errors) : Success(1);
        }

        private async Task<ResultDto<int>> Valid(CustomerType customerType)
        {
            var checkResult = await CheckPower();
            if (!checkResult.Succeeded)
            {
                return checkResult;
            }

            // A null input fails here together with a blank TypeCode, which keeps the TypeName
            // check below from dereferencing null.
            if (customerType == null || customerType.TypeCode.IsNullOrWhiteSpace())
            {
                return Fail<int>(L.Text["客户类型代码不能为空"]);
            }

            if (customerType.TypeName.IsNullOrWhiteSpace())
            {
                return Fail<int>(L.Text["客户类型名称不能为空"]);
            }

            // On success Data holds the input's Id; callers here read only Succeeded.
            return Success(customerType.Id);
        }

        public async Task<ResultDto<int>> Create(CustomerType inputCustomerType)
        {
            var checkResult = await Valid(inputCustomerType);
            if (!checkResult.Succeeded)
            {
                return checkResult;
            }

            // TypeCode must be unique, and this check runs only after validation, so permission
            // and blank-field failures are reported first.
            if (await Any(r => r.TypeCode == inputCustomerType.TypeCode))
            {
                return Fail<int>(L.Text["客户类型代码已存在"]);
            }

            //新建，不是内置类型
            inputCustomerType.CalcPriceType = 0;

            inputCustomerType.CreateUser = commonServices.GetUserId();
            inputCustomerType.CreateTime = DateTime.Now;
            // Add's return value is treated as the new Id; zero or less means the insert failed.
            var id = await Add(inputCustomerType);
            if (id <= 0)
            {
                return Fail<int>(L.Text["新增客户类型失败"]);
            }

            // The Id is set before auditing so the logged entity carries its new key.
            inputCustomerType.Id = id;
            await sysLogServices.AuditAdd(nameof(CustomerTypeServices), inputCustomerType, nameof(Create));

            return Success(id);
        }
        public async Task<ResultDto<int>> UpdateX(CustomerType inputCustomerType)
        {
            var checkResult = await Valid(inputCustomerType);
            if (!checkResult.Succeeded)
            {
                return checkResult;
            }

            // The row to update is located by Id, so its TypeCode can be changed to an unused one.
            var dbCustomerType = await Single(a => a.Id == inputCustomerType.Id);
            if (dbCustomerType == null)
            {
                return Fail<int>(L.Text["客户类型不存在"]);
            }

            // The uniqueness check skips the row being edited, so saving a row with its own
            // TypeCode unchanged passes.
            if (await Any(r => r.Id != inputCustomerType.Id && r.TypeCode == inputCustomerType.TypeCode))
            {
                return Fail<int>(L.Text["客户类型代码已存在"]);
            }

            // The stored row is checked rather than the input, so the request's own field values
            // do not decide this.
            if (dbCustomerType.IsBuildInType())
            {
                return Fail<int>(L.Text["不能修改内置的客户类型"]);
            }

            // The snapshot is taken before any field changes so the audit receives both before and
            // after values.
            var originalCustomerType = dbCustomerType.ShallowCopy();

            // Only these six fields come from the input; CalcPriceType, Id and the create stamps
            // keep their stored values.
            dbCustomerType.TypeCode = inputCustomerType.TypeCode;
            dbCustomerType.TypeName = inputCustomerType.TypeName;
            dbCustomerType.StartTime = inputCustomerType.StartTime;
            dbCustomerType.EndTime = inputCustomerType.EndTime;
            dbCustomerType.Enabled = inputCustomerType.Enabled;
            dbCustomerType.Remark = inputCustomerType.Remark;

            dbCustomerType.UpdateUser = commonServices.GetUserId();
            dbCustomerType.UpdateTime = DateTime.Now;

            if (!await Update(dbCustomerType))
            {
                return Fail<int>(L.Text["更新客户类型失败"]);
            }

            await sysLogServices.AuditUpdate(nameof(CustomerTypeServices), originalCustomerType, dbCustomerType, nameof(UpdateX));

            return Success(dbCustomerType.Id);
        }
        public async Task<ResultDto<bool>> Delete(int id)
        {
            var checkResult = await CheckPower();
            if (!checkResult.Succeeded)
            {
                return Fail<bool>(checkResult.Errors);
            }

            // Read is used for the lookup, so the entity deleted and audited already has its
            // TypeName localized.
            var customerType = (await Read(id)).Data;

            if (customerType == null)
            {
                return Fail<bool>(L.Text["记录不存在,删除失败"]);
            }

            if (customerType.IsBuildInType())
            {
                return Fail<bool>(L.Text["不能删除内置的客户类型"]);
            }

            // base.Delete takes the entity itself, calling the base-class overload rather than
            // this Delete(int).
            if (!await base.Delete(customerType))
            {
                return Fail<bool>(L.Text["删除客户类型失败"]);
            }

            await sysLogServices.AuditDelete(nameof(CustomerTypeServices), customerType, nameof(Delete));

            return Success(true);
        }

        #endregion
    }
}
