/*
 * Declares the booking bill service: paged sync of BillInfo rows, single lookups by ID, bill
 * number or room key, four paged list queries, an unpaged early-warning list, and a status update.
 * Lookups that can miss wrap a nullable value, so callers must check the payload as well as the
 * result. The route constants at the end give each query an HTTP path under /Api/BillInfo.
 */
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// Builds on IBaseServices&lt;BillInfo&gt;. Every method added here returns a ResultDto except
    /// UpdateStatus, which yields a bare bool. ReadByRoomKey carries a BillRooms row rather than a
    /// BillInfo.
    /// </summary>
    public interface IBillInfoServices : IBaseServices<BillInfo>
    {
        /// <summary>
        /// 同步数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<ResultDto<PageModel<BillInfo>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 获取单笔订单
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<ResultDto<BillInfo?>> Read(int id);

        /// <summary>
        /// 获取单笔订单
        /// </summary>
        /// <param name="billNo"></param>
        /// <returns></returns>
        Task<ResultDto<BillInfo?>> ReadByBillNo(string billNo);

        /// <summary>
        /// 根据楼栋号、楼层号、房间号、复式房间号、房间名称查询订单
        /// </summary>
        /// <param name="billRoomDto">预订房间信息单</param>
        /// <returns></returns>
        Task<ResultDto<BillRooms?>> ReadByRoomKey(BillRoomDto billRoomDto);

        /// <summary>
        /// 获取房态订单
        /// </summary>
        /// <param name="queryDto">查询条件</param>
        Task<ResultDto<PagerDto<BillInfoDto>>> GetBillInfos(QueryDto<BillInfoQueryModel> queryDto);

        /// <summary>
        /// 获取已入住订单
        /// </summary>
        /// <param name="queryDto">查询条件</param>
        Task<ResultDto<PagerDto<BillInfoDto>>> GetCheckedInBillInfos(QueryDto<BillInfoQueryModel> queryDto);

        /// <summary>
        /// 获取计划离店订单
        /// </summary>
        /// <param name="queryDto">查询条件</param>
        Task<ResultDto<PagerDto<BillInfoDto>>> GetPlanCheckOutBillInfos(QueryDto<BillInfoQueryModel> queryDto);

        /// <summary>
        /// 获取未发卡离店订单
        /// </summary>
        /// <param name="queryDto">查询条件</param>
        Task<ResultDto<PagerDto<BillInfoDto>>> GetWithOutCardCheckOutBillInfos(QueryDto<BillInfoQueryModel> queryDto);
         

        /// <summary>
        /// 获取预警订单
        /// </summary>
        /// <param name="queryModel">查询条件</param>
        Task<ResultDto<List<BillInfoDto>>> GetEarlyWarningBillInfos(BillInfoQueryModel queryModel);


        /// <summary>
        /// 更新订单状态（完成离店）
        /// </summary>
        /// <param name="billNo">订单号</param>
        /// <returns>bool</returns>
        Task<bool> UpdateStatus(string billNo);


        #region Url路径
        /// <summary>
        /// Each path is a literal, /Api/BillInfo/ followed by the method name, so renaming a method
        /// does not change its route.
        /// </summary>
        public const string SyncDataUrl = "/Api/BillInfo/SyncData";

        public const string ReadUrl = "/Api/BillInfo/Read";

        public const string ReadByBillNoUrl = "/Api/BillInfo/ReadByBillNo";

        public const string ReadByRoomKeyUrl = "/Api/BillInfo/ReadByRoomKey";

        /// <summary>
        /// This method and the three paged ones after it share one
        /// QueryDto&lt;BillInfoQueryModel&gt; argument and a PagerDto&lt;BillInfoDto&gt; result.
        /// </summary>
        public const string GetBillInfosUrl = "/Api/BillInfo/GetBillInfos";

        public const string GetCheckedInBillInfosUrl = "/Api/BillInfo/GetCheckedInBillInfos";

        public const string GetPlanCheckOutBillInfosUrl = "/Api/BillInfo/GetPlanCheckOutBillInfos";

        public const string GetWithOutCardCheckOutBillInfosUrl = "/Api/BillInfo/GetWithOutCardCheckOutBillInfos";

        /// <summary>
        /// Unlike the paged queries, its method takes a bare BillInfoQueryModel and returns a plain
        /// List&lt;BillInfoDto&gt;.
        /// </summary>
        public const string GetEarlyWarningBillInfosUrl = "/Api/BillInfo/GetEarlyWarningBillInfos";

        #endregion
    }
}
