/*
 * Serves check-in bills (BillInfo) to callers, wrapping most results in ResultDto. Simple reads
 * use the paging, id and predicate helpers inherited from the base service. Filtered bill lists
 * are delegated to the bill repository. The early-warning list also draws a day threshold from the
 * injected system configuration. ReadByBillNo is the only read that reports failure for a missing
 * record.
 */
using Application;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using ObdaNo.Domain.Shared;
using Furion.Localization;

namespace ObdaNo.Application {
    /// <summary>
    /// 入住单 服务
    /// </summary>
    public class BillInfoServices : BaseServices<BillInfo>, IBillInfoServices {
        private IBillInfoRepository _billInfoRepository;
        private SystemConfig _systemConfig;

        /// <summary>
        /// The same repository is also handed to the base class, so the inherited helpers and the
        /// typed queries below go through one repository instance.
        /// </summary>
        public BillInfoServices(IBillInfoRepository billInfoRepository, SystemConfig systemConfig) : base(billInfoRepository) {
            _billInfoRepository = billInfoRepository;
            _systemConfig = systemConfig;
        }

        /// <summary>
        /// SyncData
        /// </summary>
        public async Task<ResultDto<PageModel<BillInfo>>> SyncData(int pageIndex, int pageSize = 500) {
            // No filter is applied and pages are ordered by "Id", so successive pageIndex values
            // walk the whole table in a fixed order; pageSize defaults to 500.
            var result = await this.QueryPage(null, pageIndex, pageSize, "Id");
            return Success(result);
        }

        /// <summary>
        /// Read
        /// </summary>
        public async Task<ResultDto<BillInfo>> Read(int id) {
            // There is no not-found check here, so whatever QueryById returns is wrapped as
            // success.
            var result = await this.QueryById(id);
            return Success(result);
        }

        public async Task<ResultDto<BillInfo>> ReadByBillNo(string billNo) {
            var result = await this.Single(b => b.BillNo == billNo);
            if (result == null) {
                // A bill number with no match gives a failure carrying the localized "check-in
                // bill number does not exist" text instead of a null payload.
                return Fail<BillInfo>(L.Text["入住单号不存在"]);
            }
            return Success(result);
        }

        /// <summary>
        /// 根据楼栋号、楼层号、房间号、复式房间号、房间名称查询订单 (the latest line of that room)
        /// </summary>
        public async Task<ResultDto<BillRooms?>> ReadByRoomKey(BillRoomDto billRoomDto) {
            // All five room key fields must match exactly, and sorting by Id descending before
            // FirstAsync picks the most recently inserted row when a room has several bill lines.
            var result = await this.Db.Queryable<BillRooms>()
                .Where(b => b.BuildingCode == billRoomDto.BuildingCode && b.LayerCode == billRoomDto.LayerCode && b.RoomCode == billRoomDto.RoomCode
                    && b.SubRoomCode == billRoomDto.SubRoomCode && b.RoomName == billRoomDto.RoomName)
                .OrderByDescending(b => b.Id).FirstAsync();
            return Success(result);
        }

        public async Task<ResultDto<PagerDto<BillInfoDto>>> GetBillInfos(QueryDto<BillInfoQueryModel> queryDto) {
            // The QueryDto is split into its QueryModel filters and its PaginationModel paging,
            // and the repository's page is wrapped unchanged.
            var result = await this._billInfoRepository.GetBillInfos(queryDto.QueryModel, queryDto.PaginationModel);
            return Success(result);
        }

        public async Task<ResultDto<PagerDto<BillInfoDto>>> GetCheckedInBillInfos(QueryDto<BillInfoQueryModel> queryDto) {
            var result = await this._billInfoRepository.GetCheckedInBillInfos(queryDto.QueryModel, queryDto.PaginationModel);
            return Success(result);
        }

        public async Task<ResultDto<PagerDto<BillInfoDto>>> GetPlanCheckOutBillInfos(QueryDto<BillInfoQueryModel> queryDto) {
            var result = await this._billInfoRepository.GetPlanCheckOutBillInfos(queryDto.QueryModel, queryDto.PaginationModel);
            return Success(result);
        }

        public async Task<ResultDto<PagerDto<BillInfoDto>>> GetWithOutCardCheckOutBillInfos(QueryDto<BillInfoQueryModel> queryDto) {
            var result = await this._billInfoRepository.GetWithOutCardCheckOutBillInfos(queryDto.QueryModel, queryDto.PaginationModel);
            return Success(result);
        }

        public async Task<ResultDto<List<BillInfoDto>>> GetEarlyWarningBillInfos(BillInfoQueryModel queryModel) {
            // The configured long-renting day count is passed to the repository alongside the
            // filters.
            var result = await this._billInfoRepository.GetEarlyWarningBillInfos(queryModel, _systemConfig.System_EarlyWarningLongRentingDays.Value);
            return Success(result);
        }

        public async Task<bool> UpdateStatus(string billNo) {
            // The repository's bool is returned directly, so callers get no ResultDto or message.
            return await this._billInfoRepository.UpdateStatus(billNo);
        }
    }
}
