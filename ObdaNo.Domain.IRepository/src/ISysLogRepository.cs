using Domain.IRepository;
using Domain.Model;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.SysLogs;

namespace ObdaNo.Domain.IRepository;

public interface ISysLogRepository : IBaseRepository<SysLog>
{
    Task<PagerDto<SysLog>> GetByPager(SysLogQueryModel queryModel, PaginationModel paginationModel);
}
