/*
 * Runs a complete backup of the "itm" database and records the attempt as a DatabaseBackupLog row.
 * The log starts out marked 失败 and takes its size from the first row of GetDatabases. It is
 * switched to 成功, with the backup path, only if BackupAsync returns. Either way the log is
 * inserted before the method replies with Success.
 */
using Application;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.IRepository;
using Domain.Model;
using Domain.Shared.Enums;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
namespace ObdaNo.Application;

public partial class DatabaseBackupLogServices : BaseServices<DatabaseBackupLog>, IDatabaseBackupLogServices, ITransient, IPrivateDependency, IDynamicApiController
{
    public async Task<ResultDto> BackupDB()
    {
        // Status starts as 失败, so a thrown backup leaves the saved log marked failed with no extra
        // work in the catch.
        var backupLog = new DatabaseBackupLog()
        {
            DatabaseName = "itm",
            OperationType = DatabaseOperationTypeEnum.备份,
            Status = DatabaseOperationResultEnum.失败,
            Description = "BackupDB",
        };
        try
        {
            var dt =  GetDatabases();
            if (dt.Rows.Count > 0)
            {
                var row = dt.Rows[0];
                var size = Convert.ToDouble(row["数据库大小KB"]);
                backupLog.DatabaseSizeKb = size;
            }
        }
        catch (Exception e)
        {
           // A failed size lookup is only printed, and the backup still goes ahead with
           // DatabaseSizeKb unset.
           App.PrintToMiniProfiler("Desktop","Error",$"{DateTime.Now}--GetDatabases--{e.Message}");
        }
        try
        {
            var backupDir = await BackupAsync(null,BackupTypeEnum.Complete,backupLog.DatabaseName);
            backupLog.Files = backupDir;
            backupLog.Status = DatabaseOperationResultEnum.成功;
            backupLog.Description = "BackupDB--成功";
        }
        catch (Exception e)
        {
            App.PrintToMiniProfiler("Desktop","Error",$"{DateTime.Now}--备份数据库--{e.Message}");
            backupLog.Description = e.Message;
        }
        // This runs after both try blocks, so failed attempts are logged too, and callers get
        // Success either way.
        await InsertAsync(backupLog);
        return Success();
    }
}
