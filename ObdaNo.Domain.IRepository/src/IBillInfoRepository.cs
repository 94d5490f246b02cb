using Domain.IRepository;
using Domain.Model;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;

namespace ObdaNo.Domain.IRepository;

/// <summary>
/// 住房登记单仓储接口
/// </summary>
public interface IBillInfoRepository : IBaseRepository<BillInfo>
{
    Task<PagerDto<BillInfoDto>?> GetBillInfos(BillInfoQueryModel queryModel, PaginationModel paginationModel);

    Task<PagerDto<BillInfoDto>?> GetCheckedInBillInfos(BillInfoQueryModel queryModel, PaginationModel paginationModel);

    Task<PagerDto<BillInfoDto>?> GetPlanCheckOutBillInfos(BillInfoQueryModel queryModel, PaginationModel paginationModel);

    Task<PagerDto<BillInfoDto>?> GetWithOutCardCheckOutBillInfos(BillInfoQueryModel queryModel, PaginationModel paginationModel);

    Task<List<BillInfoDto>?> GetEarlyWarningBillInfos(BillInfoQueryModel queryModel, int earlyWarningLongRentingDays);

    /// <summary>
    /// 按房间状态更新订单状态
    /// </summary>
    Task<bool> UpdateStatus(string billNo);
}
