/*
 * Manages consume-category (CardConsumeType) records on top of BaseServices. Read methods return
 * the table whole, paged, enabled-only or filtered by the current user's consume powers, while
 * Create, UpdateX and Delete change it. Each write first passes the operator power check for the
 * consume-category function, and Create and UpdateX then run Valid, which may also alter the
 * entity. After a successful write, each method records an audit entry and then broadcasts
 * "OnEntityChanged" with the entity name to every SignalR client. The order is always check,
 * persist, audit, notify.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Application;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.IRepository;
using Domain.Model;
using ObdaNo.Application.Contracts;
using ObdaNo.Application.SignalRs.Server;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using Furion;
using Furion.Localization;
using Furion.UnifyResult;
using Microsoft.AspNetCore.SignalR;
using ObdaNo.Domain.Shared;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Application
{
    /// <summary>
    /// 消费类别
    /// </summary>
    public class CardConsumeTypeServices : BaseServices<CardConsumeType>, ICardConsumeTypeServices
    {
        /// <summary>
        /// Injected collaborators: operator power checks, per-user consume powers, the current user
        /// id, consume orders (used to block deleting a type in use), audit logging, and the
        /// SignalR hub for change broadcasts.
        /// </summary>
        private ISysOperatorPowerServices sysOperatorPowerServices;
        private ISysCardConsumePowerServices sysCardConsumePowerServices;
        private ICommonServices commonServices;
        private ICardConsumeOrdersRepository cardConsumeOrdersRepository;
        private ISysLogServices sysLogServices;
        private IHubContext<ServerHub> _hubCtx;

        /// <summary>
        ///
        /// </summary>
        /// <param name="cardConsumeTypeRepository"></param>
        /// <param name="sysOperatorPowerServices"></param>
        /// <param name="sysCardConsumePowerServices"></param>
        /// <param name="commonServices"></param>
        /// <param name="cardConsumeOrdersRepository"></param>
        /// <param name="sysLogServices"></param>
        public CardConsumeTypeServices(ICardConsumeTypeRepository cardConsumeTypeRepository,
            ISysOperatorPowerServices sysOperatorPowerServices,
            ISysCardConsumePowerServices sysCardConsumePowerServices,
            ICommonServices commonServices,
            ICardConsumeOrdersRepository cardConsumeOrdersRepository,
            ISysLogServices sysLogServices,
            IHubContext<ServerHub> hubContext) : base(cardConsumeTypeRepository)
        {
            this.sysOperatorPowerServices = sysOperatorPowerServices;
            this.sysCardConsumePowerServices = sysCardConsumePowerServices;
            this.commonServices = commonServices;
            this.cardConsumeOrdersRepository = cardConsumeOrdersRepository;
            this.sysLogServices = sysLogServices;
            _hubCtx = hubContext;
        }

        /// <summary>
        /// 读取同步数据
        /// </summary>
        public async Task<ResultDto<PageModel<CardConsumeType>>> SyncData(int pageIndex, int pageSize = 500)
        {
            // Applies no filter, so disabled rows are included, and orders by Id so consecutive
            // pageIndex calls walk a stable sequence of up to 500 rows each by default.
            var cacheData = await QueryPage(null, pageIndex, pageSize, "Id");

            return Success(cacheData);
        }

        /// <summary>
        /// 读取记录
        /// </summary>
        public async Task<ResultDto<List<CardConsumeType>>> ReadAll()
        {
            var paperTypes = await Query();

            return Success(paperTypes);
        }

        /// <summary>
        /// 读启用的记录
        /// </summary>
        public async Task<ResultDto<List<CardConsumeType>>> ReadAllEnable()
        {
            var paperTypes = await Query(c => c.Enabled == true);

            return Success(paperTypes);
        }

        /// <summary>
        /// 读使用权限的类型
        /// </summary>
        public async Task<ResultDto<List<CardConsumeType>>> ReadAllAuth()
        {
            // Keeps only enabled types, with TypeCode given as the ordering key.
            var cardConsumeTypes = await Query(c => c.Enabled == true, c => c.TypeCode, true);

            var userId = this.commonServices.GetUserId();
            // The user id Admin is compared case-insensitively, so admin or ADMIN also match; it
            // bypasses the power filter and sees every enabled type.
            if (userId.Equals("Admin", StringComparison.OrdinalIgnoreCase))
            {
                return Success(cardConsumeTypes);
            }

            var powers = await sysCardConsumePowerServices.GetPowers(userId);
            // A type is kept only if the user's power list holds an entry with the same TypeCode.
            // For example, types 1, 2 and 3 with powers for 2 and 5 leave only type 2. An empty
            // power list gives an empty result.
            cardConsumeTypes = cardConsumeTypes.Where(c => powers.Data.Any(p => p.TypeCode == c.TypeCode)).ToList();
            return Success(cardConsumeTypes);
        }

        /// <summary>
        /// 读
        /// </summary>
        public async Task<ResultDto<CardConsumeType>> Read(int id)
        {
            var cardConsumeType = await QueryById(id);

            return Success(cardConsumeType);
        }

        /// <summary>
        /// 读取最大码
        /// </summary>
        public async Task<ResultDto<CardConsumeType?>> ReadMax()
        {
            // Returns the row with the highest TypeCode, or null when the table is empty. Create
            // uses the same lookup to pick the next code.
            var paperType = await QueryMax(b => b.TypeCode);
            return Success(paperType);
        }

        /// <summary>
        /// 检查权限
        /// </summary>
        /// <returns></returns>
        private async Task<ResultDto<int>> CheckPower()
        {
            // Checks the operator's power for the consume-category definition function. On failure
            // its errors are passed through, so callers can return them as they are.
            var checkPowerResult = await sysOperatorPowerServices.CheckPower(SysFunctionsConsts.消费类别定义, "");
            if (!checkPowerResult.Succeeded)
            {
                return Fail<int>(checkPowerResult.Errors);
            }

            return Success(1);
        }

        /// <summary>
        /// 判断记录
        /// </summary>
        /// <param name="consumeType"></param>
        /// <returns></returns>
        private async Task<ResultDto<int>> Valid(CardConsumeType consumeType)
        {
            //检查权限
            var checkPowerResult = await CheckPower();
            // Power is checked before the input is inspected, so an unauthorized caller gets the
            // power error even for a null entity.
            if (!checkPowerResult.Succeeded)
            {
                return checkPowerResult;
            }

            if (consumeType == null)
            {
                return Fail<int>(L.Text["类别代码不能为空"]);
            }

            if (!consumeType.ConsumeName.IsNotNullOrEmpty())
            {
                return Fail<int>(L.Text["类别名称不能为空"]);
            }

            // DefaultAmount must lie in -1..32767. For example, 40000 or -2 fail, while -1 and 0
            // pass. A null DefaultAmount makes both comparisons false and passes.
            if (consumeType.DefaultAmount > Int16.MaxValue || consumeType.DefaultAmount < -1)
            {
                return Fail<int>(L.Text["默认数量输入错误"]);
            }

            // When counting by check-in day, the amount is cleared on the caller's entity itself,
            // so Create stores null and UpdateX copies null. The range check above still runs
            // first, so an out-of-range amount fails even though it would be discarded.
            if (consumeType.CountByCheckInDay == true)
            {
                consumeType.DefaultAmount = null;
            }

            // Returns the entity's Id on success; Create and UpdateX only look at Succeeded.
            return Success(consumeType.Id);
        }

        /// <summary>
        /// 新增记录
        /// </summary>
        public async Task<ResultDto<int>> Create(CardConsumeType consumeType)
        {
            var validResult = await Valid(consumeType);
            if (!validResult.Succeeded)
            {
                return validResult;
            }

            //自动生成代码
            var maxCoe = await QueryMax(b => b.TypeCode);
            // The submitted TypeCode is ignored and replaced by the highest stored code plus one.
            // For example, a stored maximum of 7 gives 8, and an empty table gives 1.
            if (maxCoe != null)
            {
                consumeType.TypeCode = (byte)(maxCoe.TypeCode + 1);
            }
            else
            {
                consumeType.TypeCode = 1;
            }

            if (await Any(r => r.TypeCode == consumeType.TypeCode))
            {
                return Fail<int>(L.Text["类别代码已存在"]);
            }

            // Stamps the creator and the local creation time; UpdateX never touches these later.
            consumeType.CreateUser = commonServices.GetUserId();
            consumeType.CreateTime = DateTime.Now;
            var insertedId = await Add(consumeType);
            // Add is treated as returning the new key, so zero or a negative value counts as
            // failure.
            if (insertedId <= 0)
            {
                return Fail<int>(L.Text["新增消费类别失败"]);
            }

            //设置新增后ID
            consumeType.Id = insertedId;

            // 审计日志
            await sysLogServices.AuditAdd<CardConsumeType>(nameof(CardConsumeTypeServices), consumeType, nameof(Create));

            // The broadcast goes out only after the row is stored and audited. Its payload is the
            // entity name, the same for every write method here.
            await _hubCtx.Clients.All.SendAsync("OnEntityChanged", nameof(CardConsumeType));
            return Success(insertedId);
        }

        /// <summary>
        /// 更新记录
        /// </summary>
        public async Task<ResultDto<int>> UpdateX(CardConsumeType inputValue)
        {
            var validResult = await Valid(inputValue);
            if (!validResult.Succeeded)
            {
                return validResult;
            }

            // The record to update is found by Id, so its TypeCode can be changed to an unused one.
            CardConsumeType? dbCardConsumeType = await Single(a => a.Id == inputValue.Id);
            if (dbCardConsumeType == null)
            {
                return Fail<int>(L.Text["类别代码不存在"]);
            }

            //检查其他记录是否使用相同类别代码
            if (await Any(r => r.Id != inputValue.Id && r.TypeCode == inputValue.TypeCode))
            {
                // Unlike Create, UpdateX keeps the submitted TypeCode, so it must be unique among
                // the other rows. Keeping the record's own current code is allowed because its own
                // Id is excluded.
                return Fail<int>(L.Text["类别代码已存在"]);
            }

            //记录操作前值
            var originalCardConsumeType = dbCardConsumeType.ShallowCopy();

            // Only these fields are copied from the input, so Id, CreateUser and CreateTime keep
            // their stored values. The copy taken just before is the "before" side that the audit
            // compares against.
            dbCardConsumeType.TypeCode = inputValue.TypeCode;
            dbCardConsumeType.ConsumeName = inputValue.ConsumeName;
            dbCardConsumeType.DefaultAmount = inputValue.DefaultAmount;
            dbCardConsumeType.CountByCheckInDay = inputValue.CountByCheckInDay;
            dbCardConsumeType.StartTime = inputValue.StartTime;
            dbCardConsumeType.EndTime = inputValue.EndTime;
            dbCardConsumeType.CardInvalidAtTimeToday = inputValue.CardInvalidAtTimeToday;
            dbCardConsumeType.Enabled = inputValue.Enabled;

            dbCardConsumeType.UpdateUser = commonServices.GetUserId();
            dbCardConsumeType.UpdateTime = DateTime.Now;

            // Update reports failure as false; in that case no audit or broadcast happens.
            if (!await Update(dbCardConsumeType))
            {
                return Fail<int>(L.Text["更新消费类别失败"]);
            }

            // 审计日志
            await sysLogServices.AuditUpdate<CardConsumeType>(nameof(CardConsumeTypeServices), originalCardConsumeType,
                dbCardConsumeType, nameof(UpdateX));

            await _hubCtx.Clients.All.SendAsync("OnEntityChanged", nameof(CardConsumeType));
            return Success(inputValue.Id);
        }

        /// <summary>
        /// 删除记录
        /// </summary>
        public async Task<ResultDto<bool>> Delete(int id)
        {
            //检查权限
            var checkPowerResult = await this.CheckPower();
            if (!checkPowerResult.Succeeded)
            {
                // Turns the int-typed power failure into a bool result while keeping its errors.
                return Fail<bool>(checkPowerResult.Errors);
            }

            //查证数据记录是否存在
            ResultDto<CardConsumeType> result = await Read(id);
            // Read wraps QueryById, so an unknown id leaves Data null here.
            CardConsumeType? dbCardConsumeType = result.Data;
            if (dbCardConsumeType == null)
            {
                return Fail<bool>(L.Text["记录不存在,删除失败"]);
            }

            //检查消费类别是否被使用
            if (await cardConsumeOrdersRepository.Single(o => o.TypeCode == dbCardConsumeType.TypeCode) != null)
            {
                // A type that any consume order references by TypeCode cannot be deleted, so
                // orders never point at a missing type code.
                return Fail<bool>(L.Text["当前消费类别正在使用，不能删除。"]);
            }

            //删除数据记录
            if (!await base.Delete(dbCardConsumeType))
            {
                return Fail<bool>(L.Text["删除消费类别失败"]);
            }

            // 审计日志
            await sysLogServices.AuditDelete<CardConsumeType>(nameof(CardConsumeTypeServices),
                dbCardConsumeType, nameof(Delete));

            // Clients are notified only after the delete and its audit entry succeed.
            await _hubCtx.Clients.All.SendAsync("OnEntityChanged", nameof(CardConsumeType));
            return Success(true);
        }
    }
}
