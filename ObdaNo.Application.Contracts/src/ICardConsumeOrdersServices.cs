/*
 * Declares the card consumption order service. Reads cover paged sync, a paged record query,
 * checked-in card records, checked-in records and totals for one CardConsumeType, the consumable
 * details for a CardState, the rows of an int order number, and today's records for one detail.
 * Writes add one consume record or add and update a batch of usage counts. Route constants map
 * each method to a path under /Api/CardConsumeOrders.
 */
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.ConsumeServices;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using ObdaNo.Domain.Model.QueryModels.ConsumeServices;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// Extends IBaseServices&lt;CardConsumeOrders&gt;, and every method added here returns a
    /// ResultDto.
    /// </summary>
    public interface ICardConsumeOrdersServices : IBaseServices<CardConsumeOrders>
    {
        /// <summary>
        /// 同步数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<ResultDto<PageModel<CardConsumeOrders>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 获取当前入住消费订单信息
        /// </summary>
        /// <param name="queryDto">查询实体</param>
        /// <returns></returns>
        Task<ResultDto<PagerDto<ConsumeRecordDto>>> GetConsumeRecord(QueryDto<ConsumeRecordQueryModel> queryDto);

        /// <summary>
        /// 获取开卡记录
        /// </summary>
        /// <param name="queryModel">查询条件</param>
        /// <returns>开卡记录列表</returns>
        Task<ResultDto<List<MakeCardRecord>>> GetCheckedInConsumeOrder(MakeCardRecordQueryModel queryModel);

        /// <summary>
        /// 获取当前入住消费订单（客户类型匹配）
        /// </summary>
        /// <param name="cardConsumeType">卡消费类型</param>
        /// <returns>消费记录列表</returns>
        Task<ResultDto<List<ConsumeRecordDto>>> GetCheckedInConsumeRecord(CardConsumeType cardConsumeType);

        /// <summary>
        /// 获取当前入住消费订单统计信息
        /// </summary>
        /// <param name="cardConsumeType">卡消费类型</param>
        /// <returns>消费订单统计信息</returns>
        Task<ResultDto<ConsumeOrderDetailSummaryDto>> GetCheckedInConsumeOrderDetailSummary(CardConsumeType cardConsumeType);

        /// <summary>
        /// 获取卡可消费信息
        /// </summary>
        /// <param name="cardState">卡片状态</param>
        /// <returns>可消费列表</returns>
        Task<ResultDto<List<ConsumeOrderDetailDto>>> GetConsumeOrderDetailByCard(CardState cardState);

        /// <summary>
        /// 获取已下单周期消费/定员消费全部记录
        /// </summary>
        /// <param name="orderNo">订单编号</param>
        /// <returns>消费记录列表</returns>
        Task<ResultDto<List<CardConsumeOrders>>> GetConsumeOrderDetailByOrderNo(int orderNo);

        /// <summary>
        /// 获取每天周期消费记录数
        /// </summary>
        /// <param name="consumeOrderDetail">消费订单记录</param>
        /// <returns></returns>
        Task<ResultDto<List<CardConsumeRecords>>> GetTodayConsumeRecord(ConsumeOrderDetailDto consumeOrderDetail);

        /// <summary>
        /// 增加（更新）消费记录
        /// </summary>
        /// <param name="consumeOrderDetail">卡内消费订单记录</param>
        /// <returns></returns>
        Task<ResultDto<int>> AddConsumeRecord(ConsumeOrderDetailDto consumeOrderDetail);

        /// <summary>
        /// 增加（更新）消费次数
        /// </summary>
        /// <param name="consumeOrderTimes">卡内消费订单次数列表</param>
        /// <returns></returns>
        Task<ResultDto<bool>> AddOrUpdateConsumeOrderTimes(List<ConsumeOrderTimesDto> consumeOrderTimes);

        #region Url路径

        /// <summary>
        /// Each constant is /Api/CardConsumeOrders/ followed by the method name, and the ten paths
        /// match the ten declared methods one for one.
        /// </summary>
        public const string SyncDataUrl = "/Api/CardConsumeOrders/SyncData";

        public const string GetConsumeRecordUrl = "/Api/CardConsumeOrders/GetConsumeRecord";

        /// <summary>
        /// Its method returns MakeCardRecord rows filtered by a MakeCardRecordQueryModel, not
        /// consume orders.
        /// </summary>
        public const string GetCheckedInConsumeOrderUrl = "/Api/CardConsumeOrders/GetCheckedInConsumeOrder";

        /// <summary>
        /// This path and the summary path below both take a CardConsumeType, so one value selects
        /// both the record list and its totals.
        /// </summary>
        public const string GetCheckedInConsumeRecordUrl = "/Api/CardConsumeOrders/GetCheckedInConsumeRecord";

        public const string GetCheckedInConsumeOrderDetailSummaryUrl = "/Api/CardConsumeOrders/GetCheckedInConsumeOrderDetailSummary";

        public const string GetConsumeOrderDetailByCardUrl = "/Api/CardConsumeOrders/GetConsumeOrderDetailByCard";

        /// <summary>
        /// The order number here is an int, unlike the string bill numbers used by the booking
        /// services.
        /// </summary>
        public const string GetConsumeOrderDetailByOrderNoUrl = "/Api/CardConsumeOrders/GetConsumeOrderDetailByOrderNo";

        /// <summary>
        /// Its method takes a whole ConsumeOrderDetailDto, the same type AddConsumeRecord accepts.
        /// </summary>
        public const string GetTodayConsumeRecordUrl = "/Api/CardConsumeOrders/GetTodayConsumeRecord";

        public const string AddConsumeRecordUrl = "/Api/CardConsumeOrders/AddConsumeRecord";

        /// <summary>
        /// Belongs to the only batch write, which takes a list of ConsumeOrderTimesDto and reports
        /// a bool rather than a count.
        /// </summary>
        public const string AddOrUpdateConsumeOrderTimesUrl = "/Api/CardConsumeOrders/AddOrUpdateConsumeOrderTimes";

        #endregion
    }
}
