/*
 * Returns database backup log entries whose BackupTime falls within the requested date range,
 * newest first. The result is either one page with the overall count or, when paging is disabled,
 * the whole list counted in memory.
 */
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.QueryModels.DataManagers;

namespace ObdaNo.Infrastructure.Repository;

/// <summary>
///     数据备份日志仓储
/// </summary>
/// <param name="unitOfWorkManage"></param>
public class DatabaseBackupLogRepository(IUnitOfWorkManage unitOfWorkManage)
    : BaseRepository<DatabaseBackupLog>(unitOfWorkManage), IDatabaseBackupLogRepository
{
    /// <summary>
    ///     获取数据库备份日志
    /// </summary>
    /// <param name="queryModel">查询模型</param>
    /// <param name="paginationModel">分页模型</param>
    public async Task<PagerDto<DatabaseBackupLog>> GetLogs(DatabaseBackupLogQueryModel queryModel,
        PaginationModel paginationModel)
    {
        // DEFAULT
        queryModel ??= new DatabaseBackupLogQueryModel();
        // The range is half-open: StartDate is inclusive and EndDate.AddDays(1) is exclusive. With
        // an EndDate at midnight, every backup taken during that whole end day is kept. The filter
        // always applies, using whatever dates the query model holds.
        paginationModel ??= new PaginationModel();

        // QUERY
        var query = Db.Queryable<DatabaseBackupLog>()
            .Where(databaseBackupLog =>
                queryModel.StartDate <= databaseBackupLog.BackupTime &&
                databaseBackupLog.BackupTime < queryModel.EndDate.AddDays(1))
            .OrderByDescending(databaseBackupLog => new { databaseBackupLog.BackupTime })
            .Select(databaseBackupLog => databaseBackupLog);


        RefAsync<int> total = 0;

        List<DatabaseBackupLog> data;
        if (paginationModel.DisablePager)
        {
            data = await query.ToListAsync();
            total = data.Count;
        }
        else
        {
            // On the paged path, total is filled with the count of all matching entries, not just
            // those on this page.
            data = await query.ToPageListAsync(paginationModel.PageNumber, paginationModel.PageSize, total);
        }

        return new PagerDto<DatabaseBackupLog>
        {
            Rows = total.Value,
            Datas = data
        };
    }
}
