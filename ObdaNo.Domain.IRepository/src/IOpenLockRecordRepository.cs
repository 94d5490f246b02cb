using Domain.IRepository;
using Domain.Model;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.QueryReports;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.QueryModels.QueryReports;

namespace ObdaNo.Domain.IRepository;

public interface IOpenLockRecordRepository : IBaseRepository<OpenLockRecord>
{
    /// <summary>
    /// 开锁记录统计
    /// </summary>
    Task<PagerDto<OpenRecordDto>> GetOpenRecord(OpenRecordQueryModel queryModel, PaginationModel paginationModel);

    /// <summary>
    /// 开锁记录明细
    /// </summary>
    Task<PagerDto<OpenRecordDto>> GetOpenRecordDetail(OpenRecordQueryModel queryModel, PaginationModel paginationModel);
}
