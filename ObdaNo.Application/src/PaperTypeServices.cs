/*
 * Manages paper types through a paged sync, localized reads, and create, update and delete. Every
 * write first checks the operator's power for the paper-type code through the power service.
 * Create and update also require a code and a name, keep TypeCode unique and stamp the current
 * user from the common service. Each successful write is recorded by the log service. For updates,
 * the log gets a shallow copy taken before the changes, alongside the changed entity.
 */
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Application.Contracts;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.Localization;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Application;
public class PaperTypeServices : BaseServices<PaperType>, IPaperTypeServices, ITransient, IDynamicApiController
{
    private readonly ICommonServices _commonServices;
    private readonly ISysOperatorPowerServices _sysOperatorPowerServices;
    private readonly ISysLogServices _sysLogServices;
    public PaperTypeServices(IPaperTypeRepository paperTypeRepository, ICommonServices commonServices,ISysOperatorPowerServices sysOperatorPowerServices,ISysLogServices sysLogServices)
        : base(paperTypeRepository)
    {
        _commonServices = commonServices;
        _sysOperatorPowerServices = sysOperatorPowerServices;
        _sysLogServices = sysLogServices;
    }

    public async Task<ResultDto<PageModel<PaperType>>> SyncData(int pageIndex, int pageSize = 500)
    {
        var result = await QueryPage(null, pageIndex, pageSize, "Id");
        return Success(result);
    }
    /// <summary>
    /// 读取证件类型
    /// </summary>
    /// <returns></returns>
    public async Task<ResultDto<List<PaperType>>> ReadAll()
    {
        var paperTypeList = await Query();
        foreach (var paperType in paperTypeList)
        {
            // TypeName on each returned entity is replaced by its localized text, using the stored
            // name as the lookup key.
            paperType.TypeName = L.Text[paperType.TypeName];
        }
        return Success(paperTypeList);
    }

    public async Task<ResultDto<PaperType>> Read(int id)
    {
        // A missing id still returns success with null data, so callers such as Delete test Data
        // rather than Succeeded.
        var paperType = await QueryById(id);
        if (paperType != null)
        {
            paperType.TypeName = L.Text[paperType.TypeName];
        }
        return Success(paperType);
    }
    /// <summary>
    /// Turns the power service result into a ResultDto&lt;int&gt;, with 1 on success or the power
    /// errors with 0 on failure.
    /// </summary>
    private async Task<ResultDto<int>> CheckPower()
    {
        var result = await _sysOperatorPowerServices.CheckPower(PowerCode.证件类型);
        if (!result.Succeeded)
        {
            return Fail(result.Errors, 0);
        }
        return Success(1);
    }
    private async Task<ResultDto<int>> Valid(PaperType paperType)
    {
        // The power check comes before the field checks, so an operator without the power gets the
        // power error even for invalid input.
        var checkPowerResult = await CheckPower();

        if (!checkPowerResult.Succeeded)
        {
            return checkPowerResult;
        }

        // A null entity fails here with the code message, so the name check below never sees null.
        if (paperType == null || paperType.TypeCode.IsNullOrWhiteSpace())
        {
            return Fail<int>(L.Text["证件代码不能为空"], 0);
        }

        if (paperType.TypeName.IsNullOrWhiteSpace())
        {
            return Fail<int>(L.Text["证件名称不能为空"], 0);
        }
        return Success(paperType.Id);
    }

    public async Task<ResultDto<int>> Create(PaperType paperType)
    {
        var validResult = await Valid(paperType);
        if (!validResult.Succeeded)
        {
            return validResult;
        }

        // Uniqueness is checked against every stored row by TypeCode before inserting.
        if (await Any(r => r.TypeCode == paperType.TypeCode))
        {
            return Fail<int>(L.Text["证件代码已存在"], 0);
        }

        paperType.CreateUser = _commonServices.GetUserId();
        paperType.CreateTime = DateTime.Now;
        var id = await Add(paperType);
        // Add returns the new key, and zero or less counts as failure, in which case nothing is
        // logged.
        if (id <= 0)
        {
            return Fail<int>(L.Text["新增证件类型失败"], 0);
        }
        // The key is set on the entity so the audit record carries it.
        paperType.Id = id;
        await _sysLogServices.AuditAdd<PaperType>(nameof(PaperTypeServices),paperType,nameof(Create));
        return Success(id);

    }

    public async Task<ResultDto<int>> UpdateX(PaperType inputPaperType)
    {
        var validResult = await Valid(inputPaperType);
        if (!validResult.Succeeded)
        {
            return validResult;
        }

        var dbPaperType = await Single(a => (a.Id == inputPaperType.Id));
        if (dbPaperType is null)
        {
            return Fail<int>(L.Text["证件类型不存在"], 0);
        }

        // Excluding the row itself lets an update keep its own code, while taking another row's
        // code fails.
        if (await Any(r => r.Id != inputPaperType.Id && r.TypeCode == inputPaperType.TypeCode))
        {
            return Fail<int>(L.Text["证件代码已存在"], 0);
        }

        // The snapshot is taken before the copies below so the audit log gets both old and new
        // values. Only TypeCode, TypeName and Remark come from the input, and creation fields stay
        // as stored.
        var originalPaperType = dbPaperType.ShallowCopy();

        dbPaperType.TypeCode = inputPaperType.TypeCode;
        dbPaperType.TypeName = inputPaperType.TypeName;
        dbPaperType.Remark = inputPaperType.Remark;

        dbPaperType.UpdateUser = _commonServices.GetUserId();
        dbPaperType.UpdateTime = DateTime.Now;

        if (!await Update(dbPaperType))
        {
            return Fail<int>(L.Text["更新证件类型失败"], 0);
        }
        await _sysLogServices.AuditUpdate<PaperType>(nameof(PaperTypeServices), originalPaperType, dbPaperType, nameof(UpdateX));
        return Success(dbPaperType.Id);

    }

    public async Task<ResultDto<bool>> Delete(int id)
    {
        var checkPowerResult = await CheckPower();
        if (!checkPowerResult.Succeeded)
        {
            return Fail(checkPowerResult.Errors, false);
        }

        // Reusing Read means the entity handed to the base delete carries the localized TypeName.
        var dbPaperTypeResult = await Read(id);
        var dbPaperType = dbPaperTypeResult.Data;

        if (dbPaperType == null)
        {
            return Fail(L.Text["记录不存在,删除失败"], false);
        }

        // All rows are loaded just to count them; with one row or fewer left, the delete is
        // refused so at least one type remains.
        if ((await Query()).Count <= 1)
        {
            return Fail(L.Text["至少需要保留一个证件类别"], false);
        }

        if (!await base.Delete(dbPaperType))
        {
            return Fail<bool>(L.Text["删除证件类型失败"], false);
        }
        // Only a successful delete is logged, with the entity as read before deletion.
        await _sysLogServices.AuditDelete<PaperType>(nameof(PaperTypeServices), dbPaperType, nameof(Delete));
        return Success(true);

    }



}
