/*
 * Application service for card consumption orders, where each order row is keyed by AutoCode and
 * TypeCode and holds an ordered count (OrderTimes) and a remaining count (LeftTimes). The read
 * methods pass their query straight to the order repository and wrap the result in a successful
 * ResultDto. AddConsumeRecord checks the operator's permission. Then, inside one transaction, it
 * takes one use off the matching order and appends a numbered record through the consume-records
 * repository, and it writes an audit entry after the commit. AddOrUpdateConsumeOrderTimes checks a
 * separate permission, validates every incoming count, and then inserts or overwrites order rows
 * one at a time.
 */
using Application;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.IRepository;
using Domain.IRepository.UnitOfWorks;
using Domain.Model;
using Domain.Model.Entities;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.ConsumeServices;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using ObdaNo.Domain.Model.QueryModels.ConsumeServices;
using ObdaNo.Domain.Shared;
using ObdaNo.Domain.Shared.Extensions;
using Furion;
using Furion.Localization;
using Serilog;
using Infrastructure.Shared.Extensions;

namespace ObdaNo.Application
{
    /// <summary>
    /// The base class is built on the order repository, and the same repository is also kept in a
    /// field for its order-specific queries.
    /// </summary>
    public class CardConsumeOrdersServices : BaseServices<CardConsumeOrders>, ICardConsumeOrdersServices
    {
        private ICardConsumeOrdersRepository _cardConsumeOrdersRepository;
        private ICardConsumeRecordsRepository _cardConsumeRecordsRepository;
        private ISysOperatorPowerServices _sysOperatorPowerServices;
        /// <summary>
        /// Supplies the current user id and computer name that are stamped onto created and updated
        /// rows.
        /// </summary>
        private CommonService _commonService;
        private ISysLogServices _sysLogServices;

        public CardConsumeOrdersServices(ICardConsumeOrdersRepository cardConsumeOrdersRepository, ICardConsumeRecordsRepository cardConsumeRecordsRepository,
            ISysOperatorPowerServices sysOperatorPowerServices, CommonService commonService, ISysLogServices sysLogServices) : base(cardConsumeOrdersRepository)
        {
            _cardConsumeOrdersRepository = cardConsumeOrdersRepository;
            _cardConsumeRecordsRepository = cardConsumeRecordsRepository;
            _sysOperatorPowerServices = sysOperatorPowerServices;
            _commonService = commonService;
            _sysLogServices = sysLogServices;
        }

        /// <summary>
        /// 数据同步，分页
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public async Task<ResultDto<PageModel<CardConsumeOrders>>> SyncData(int pageIndex, int pageSize = 500)
        {
            // Passes no filter and orders by Id, so stepping pageIndex walks the whole table in a
            // stable order, 500 rows a page unless told otherwise.
            var requestData = await base.QueryPage(null, pageIndex, pageSize, nameof(EntityBase.Id));
            return Success(requestData);
        }

        /// <summary>
        /// 检查操作员功能权限
        /// </summary>
        /// <param name="funcId"></param>
        /// <returns></returns>
        private async Task<ResultDto<int>> CheckPower(int? funcId = null)
        {
            // When funcId is null, the 消费明细 function is checked; AddOrUpdateConsumeOrderTimes
            // passes 消费单 instead.
            ResultDto checkPower = await _sysOperatorPowerServices.CheckPower(funcId ?? (int)OperatorFunctionEnum.消费明细, "");
            if (checkPower.Succeeded == false)
            {
                // Errors pass through with data 0, and success carries 1, so callers only need to
                // test Succeeded.
                return Fail(checkPower.Errors, 0);
            }
            return Success((int)1);
        }

        /// <summary>
        /// 拉取消费记录相关的数据
        /// </summary>
        /// <param name="queryDto"></param>
        /// <returns></returns>
        public async Task<ResultDto<PagerDto<ConsumeRecordDto>>> GetConsumeRecord(
            QueryDto<ConsumeRecordQueryModel> queryDto)
        {
            // Filtering and paging are done by the repository from the query model and pagination
            // model.
            var res = await _cardConsumeOrdersRepository.GetConsumeRecord(queryDto.QueryModel,
                queryDto.PaginationModel);

            return Success(res);
        }

        /// <summary>
        /// 获取制卡记录中含有消费模块的数据
        /// </summary>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        public async Task<ResultDto<List<MakeCardRecord>>> GetCheckedInConsumeOrder(
            MakeCardRecordQueryModel queryModel)
        {
            var res = await _cardConsumeOrdersRepository.GetCheckedInConsumeOrder(queryModel);


            return Success(res);
        }

        /// <summary>
        /// 获取消费记录,通过消费类型
        /// </summary>
        /// <param name="cardConsumeType"></param>
        /// <returns></returns>
        public async Task<ResultDto<List<ConsumeRecordDto>>> GetCheckedInConsumeRecord(
            CardConsumeType cardConsumeType)
        {
            var res = await _cardConsumeOrdersRepository.GetCheckedInConsumeRecord(cardConsumeType);

            return Success(res);
        }

        /// <summary>
        /// 获取消费单详情汇总(卡片，次数)
        /// </summary>
        /// <param name="cardConsumeType"></param>
        /// <returns></returns>
        public async Task<ResultDto<ConsumeOrderDetailSummaryDto>> GetCheckedInConsumeOrderDetailSummary(
            CardConsumeType cardConsumeType)
        {
            var res = await _cardConsumeOrdersRepository.GetCheckedInConsumeOrderDetailSummary(cardConsumeType);
            return Success(res);
        }

        /// <summary>
        /// 获取指定卡片的消费明细
        /// </summary>
        /// <param name="cardState"></param>
        /// <returns></returns>
        public async Task<ResultDto<List<ConsumeOrderDetailDto>>> GetConsumeOrderDetailByCard(CardState cardState)
        {
            var res = await _cardConsumeOrdersRepository.GetConsumeOrderDetailByCard(cardState);

            return Success(res);
        }

        /// <summary>
        /// 获取指定消费单号的消费明细
        /// </summary>
        /// <param name="orderNo"></param>
        /// <returns></returns>
        public async Task<ResultDto<List<CardConsumeOrders>>> GetConsumeOrderDetailByOrderNo(int orderNo)
        {
            var res = await _cardConsumeOrdersRepository.GetConsumeOrderDetailByOrderNo(orderNo);

            return Success(res);
        }

        /// <summary>
        /// 获取卡片今日的消费记录
        /// </summary>
        /// <param name="consumeOrderDetail"></param>
        /// <returns></returns>
        public async Task<ResultDto<List<CardConsumeRecords>>> GetTodayConsumeRecord(
            ConsumeOrderDetailDto consumeOrderDetail)
        {
            var res = await _cardConsumeOrdersRepository.GetTodayConsumeRecord(consumeOrderDetail);

            return Success(res);
        }

        /// <summary>
        /// 添加一条消费记录
        /// </summary>
        /// <param name="consumeOrderDetail"></param>
        /// <returns></returns>
        public async Task<ResultDto<int>> AddConsumeRecord(ConsumeOrderDetailDto consumeOrderDetail)
        {
            // Permission is checked before the transaction opens, so a refused call touches no
            // data.
            var checkPowerResult = await CheckPower();
            if (checkPowerResult.Succeeded == false)
            {
                return checkPowerResult;
            }

            // The order update and the record insert below share this transaction; only the path
            // that reaches CommitTran commits, and the finally block disposes the transaction on
            // every exit, including each early Fail return.
            var dbTrans = UnitOfWorkManage.BeginTran(true);
            try
            {
                // The order row is matched on both AutoCode and TypeCode, and the same pair
                // selects its records below.
                var dbConsumeOrderDetail = await Single(c =>
                        c.AutoCode == consumeOrderDetail.AutoCode && c.TypeCode == consumeOrderDetail.TypeCode);
                if (dbConsumeOrderDetail == null)
                {
                    return Fail(L.Text["未找到消费单明细记录"], -1);
                }

                // A use logged with no uses left is refused, so LeftTimes never goes negative.
                if (dbConsumeOrderDetail.LeftTimes <= 0)
                {
                    return Fail(L.Text["当前卡的消费次数已用完"], -1);
                }
                // Example: LeftTimes 3 becomes 2 and is stored on the order; the record built
                // below then carries OrderTimes 3 and LeftTimes 2.
                dbConsumeOrderDetail.LeftTimes = dbConsumeOrderDetail.LeftTimes - 1;
                dbConsumeOrderDetail.UpdateUser = _commonService.GetUserId();
                dbConsumeOrderDetail.UpdateTime = DateTime.Now;
                if ((await Update(dbConsumeOrderDetail)) == false)
                {
                    return Fail(L.Text["更新消费单明细记录失败"], -1);
                }


                // Loads every existing record for this AutoCode and TypeCode only to find the next
                // sequence number.
                var existCardConsumeRecords =
                    await _cardConsumeRecordsRepository.Query(c => c.AutoCode == consumeOrderDetail.AutoCode
                                                                   && c.TypeCode == consumeOrderDetail.TypeCode);
                int seqNo;
                // Numbering starts at 1 for each AutoCode and TypeCode pair; otherwise it is one
                // past the largest SeqNo, so records numbered 1, 2 and 5 give 6.
                if (existCardConsumeRecords.Count == 0)
                {
                    seqNo = 1;
                }
                else
                {
                    seqNo = (int)existCardConsumeRecords.Max(c => c.SeqNo) + 1;
                }

                // The record's OrderTimes is the remaining count before this use, not the order's
                // OrderTimes. ConsumeCount is 1 because each call logs one use, and IDDate is
                // today's date as a yyyyMMdd integer.
                var consumeRecord = new CardConsumeRecords
                {
                    AutoCode = consumeOrderDetail.AutoCode,
                    TypeCode = consumeOrderDetail.TypeCode,
                    SeqNo = seqNo,
                    OrderTimes = dbConsumeOrderDetail.LeftTimes + 1, 
                    ConsumeCount = 1,
                    LeftTimes = dbConsumeOrderDetail.LeftTimes, 
                    ConsumeDateTime = DateTime.Now,
                    IDDate = DateTime.Now.ToString("yyyyMMdd").ToInt(),
                    Operator = _commonService.GetUserId(),
                    WorkStation = _commonService.GetUserComputerName(),
                    CreateUser = _commonService.GetUserId(),
                    CreateTime = DateTime.Now
                };


                // Any id of zero or below is treated as a failed insert.
                var id = await _cardConsumeRecordsRepository.Add(consumeRecord);
                if (id <= 0)
                {
                    return Fail(L.Text["新增消费记录失败"], -1);
                }
                // The audit entry is written only after the commit, so it describes a consumption
                // that was stored.
                dbTrans.CommitTran(true);

                await _sysLogServices.AuditAdd(nameof(CardConsumeOrdersServices), consumeRecord, "AddConsumeRecord");
                // Returns the id of the new consume record, not of the order.
                return Success(id);
            }

            finally
            {
                dbTrans?.Dispose();
            }
        }

        /// <summary>
        /// 添加或者更新消费单
        /// </summary>
        /// <param name="consumeOrderTimes"></param>
        /// <returns></returns>
        public async Task<ResultDto<bool>> AddOrUpdateConsumeOrderTimes(
            List<ConsumeOrderTimesDto> consumeOrderTimes)
        {
            // The try covers the whole method; any exception is logged through Serilog, and its
            // message comes back as a failed result with false.
            try
            {
                var checkPowerResult = await CheckPower((int)OperatorFunctionEnum.消费单);
                if (checkPowerResult.Succeeded == false)
                {
                    return Fail(checkPowerResult.Errors, false);
                }

                // An empty list is refused, so a successful result always means at least one row
                // was written.
                if (consumeOrderTimes.Count == 0)
                {
                    return Fail(L.Text["消费单明细记录不存在,保存失败"], false);
                }

                // Every entry's LeftTimes is checked against 0 to 32767 before any write, so one
                // out-of-range value stops the whole batch with nothing saved.
                foreach (var orderTimes in consumeOrderTimes)
                {
                    if (orderTimes.LeftTimes is < 0 or > (int)Int16.MaxValue)
                    {
                        return Fail(L.Text["剩余消费次数超出范围,保存失败"], false);
                    }
                }

                // Each entry is written by its own Add or Update call; a failure returns at once,
                // and entries already handled stay as written.
                foreach (var consumeOrderTime in consumeOrderTimes)
                {
                    var dbConsumeOrder = await Single(c =>
                        c.AutoCode == consumeOrderTime.AutoCode && c.TypeCode == consumeOrderTime.TypeCode);
                    if (dbConsumeOrder is null)
                    {
                        // A pair with no existing row gets a new one with both counts taken as
                        // given.
                        dbConsumeOrder = new CardConsumeOrders
                        {
                            AutoCode = consumeOrderTime.AutoCode,
                            TypeCode = consumeOrderTime.TypeCode,
                            OrderTimes = consumeOrderTime.OrderTimes,
                            LeftTimes = consumeOrderTime.LeftTimes,
                            CreateUser = _commonService.GetUserId(),
                            CreateTime = DateTime.Now
                        };

                        if ((await Add(dbConsumeOrder)) <= 0)
                        {
                            return Fail(L.Text["新增消费单明细记录失败"], false);
                        }
                    }
                    else
                    {
                        // An existing row's counts are replaced by the given values, not adjusted
                        // by them.
                        dbConsumeOrder.OrderTimes = consumeOrderTime.OrderTimes;

                        dbConsumeOrder.LeftTimes = consumeOrderTime.LeftTimes;
                        dbConsumeOrder.UpdateUser = _commonService.GetUserId();
                        dbConsumeOrder.UpdateTime = DateTime.Now;
                        if ((await Update(dbConsumeOrder)) == false)
                        {
                            return Fail(L.Text["更新消费单明细记录失败"], false);
                        }
                    }
                }

                return Success(true);
            }

            catch (Exception e)
            {
                Log.Error(e.ToString());
                return Fail(e.Message, false);
            }
        }
    }
}
