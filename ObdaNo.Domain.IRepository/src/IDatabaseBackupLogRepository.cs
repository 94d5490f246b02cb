using Domain.IRepository;
using Domain.Model;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.QueryModels.DataManagers;

namespace ObdaNo.Domain.IRepository;

public interface IDatabaseBackupLogRepository : IBaseRepository<DatabaseBackupLog>
{
    Task<PagerDto<DatabaseBackupLog>> GetLogs(DatabaseBackupLogQueryModel queryModel, PaginationModel paginationModel);
}
