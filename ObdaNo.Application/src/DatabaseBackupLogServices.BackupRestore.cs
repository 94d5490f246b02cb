/*
 * Runs MySQL backups and restores by calling the mysqldump and mysql command-line tools, and
 * reports backup logs, backup files and restore status. ManuBackup and AutoBackup each insert an
 * InProgress log row, call BackupToFile to write a timestamped .sql file into a backup folder
 * beside the MySQL bin folder, update the row with file details and status, then prune old files
 * through DeleteOldBackup. RestoreDatabase saves an InProgress entry in the application config,
 * runs StartRestore on a background task, and writes the final status back to that config. The
 * static IsRunningBackup and IsRunningRestore flags are shared by every instance, so a backup or
 * restore is refused while either flag is set. UpdateBackupDatabaseJob rebuilds the daily trigger
 * of the scheduled backup job from the configured time.
 */
using Application.Contracts.Dtos;
using ObdaNo.Application.CommonServices.Databases;
using ObdaNo.Application.SignalRs.Server;
using Furion.Schedule;
using ObdaNo.Domain.Shared;
using Furion.TimeCrontab;
using Microsoft.AspNetCore.SignalR;

namespace ObdaNo.Application;

/// <summary>
/// 数据库备份日志服务
/// </summary>
public partial class DatabaseBackupLogServices : BaseServices<DatabaseBackupLog>, IDatabaseBackupLogServices
{
    private IDatabaseBackupLogRepository _IDatabaseBackupLogRepository;
    private ISysOperatorPowerServices _ISysOperatorPowerServices;
    private ISysLogServices _ISysLogServices;
    private ICommonServices _ICommonServices;
    private ISystemConfigServices _ISystemConfigServices;
    private IHubContext<ServerHub> _hubContext;
    private ApplicationConfigService _ApplicationConfigService;
    private MySqlService _MySqlService;
    private DbServices _IDbServices;
    /// <summary>
    /// Supplies DB_AutoBackupDB, DB_AutoBackupTime and DB_BackupFileCount, which are read by
    /// AutoBackup, UpdateBackupDatabaseJob and DeleteOldBackup.
    /// </summary>
    private SystemConfig _SystemConfig;
    /// <summary>
    /// Injected instance whose InProgress, Success and Failed members provide the TypeCode values
    /// written to both backup rows and the restore entry.
    /// </summary>
    private DatabaseBackupStatus DatabaseBackupStatus;
    /// <summary>
    /// Injected instance whose Manu and Auto members provide the TypeCode recorded as the backup or
    /// restore type.
    /// </summary>
    private DatabaseBackupType DatabaseBackupType;
    private ISchedulerFactory _ISchedulerFactory;

    public DatabaseBackupLogServices(IDatabaseBackupLogRepository databaseBackupLogRepository, ISysOperatorPowerServices sysOperatorPowerServices,
        ISysLogServices sysLogServices, ICommonServices commonServices, ISystemConfigServices systemConfigServices, IHubContext<ServerHub> hubContext,
        ApplicationConfigService applicationConfigService, MySqlService mySqlService, DbServices dbServices, SystemConfig systemConfig,
        DatabaseBackupStatus databaseBackupStatus, DatabaseBackupType databaseBackupType, ISchedulerFactory schedulerFactory)
        : base(databaseBackupLogRepository)
    {
        _IDatabaseBackupLogRepository = databaseBackupLogRepository;
        _ISysOperatorPowerServices = sysOperatorPowerServices;
        _ISysLogServices = sysLogServices;
        _ICommonServices = commonServices;
        _ISystemConfigServices = systemConfigServices;
        _hubContext = hubContext;
        _ApplicationConfigService = applicationConfigService;
        _MySqlService = mySqlService;
        _IDbServices = dbServices;
        _SystemConfig = systemConfig;
        DatabaseBackupStatus = databaseBackupStatus;
        DatabaseBackupType = databaseBackupType;
        _ISchedulerFactory = schedulerFactory;
    }

    private ICommonServices CommonService => _ICommonServices;

    /// <summary>
    /// 是否正在备份数据库
    /// </summary>
    public static bool IsRunningBackup { get; set; }

    /// <summary>
    /// 是否正在还原数据库
    /// </summary>
    public static bool IsRunningRestore { get; set; }

    /// <summary>
    /// 获取备份日志列表
    /// </summary>
    public async Task<ResultDto<PagerDto<DatabaseBackupLog>>> GetBackupLogs(
        QueryDto<DatabaseBackupLogQueryModel> queryDto)
    {
        var pagination = queryDto.PaginationModel;
        var query = queryDto.QueryModel;
        // The repository applies the query model's filters and the paging model, and the page is
        // returned wrapped in a success result.
        var pageInfo = await _IDatabaseBackupLogRepository.GetLogs(query, pagination);
        return Success(pageInfo);
    }
    
    private async Task<ResultDto<bool>> CheckPower(int? funcId= null)
    {
        // When funcId is null, the check falls back to function 5. RestoreDatabase passes its own
        // function id instead.
        var result = await _ISysOperatorPowerServices.CheckPower(funcId ?? 5, "");
        if (!result.Succeeded)
        {
            // The errors are passed through with a false payload, so callers can return this
            // result unchanged.
            return Fail(result.Errors, false);
        }

        return Success(true);
    }

    /// <summary>
    /// 手动备份
    /// </summary>
    public async Task<ResultDto<bool>> ManuBackup()
    {
        // If either flag is set, the request is rejected before any log row is written, so a
        // refused request leaves no record.
        if (IsRunningBackup)
        {
            return Fail(L.Text["系统正在备份数据库,请稍后重试"], false);
        }

        if (IsRunningRestore)
        {
            return Fail(L.Text["系统正在还原数据库,请稍后重试"], false);
        }

        // The flag is cleared in the finally block, so it is reset on every path after this point,
        // including thrown exceptions.
        IsRunningBackup = true;

        // The row starts as InProgress and is inserted before the dump runs, so a long or failing
        // dump still leaves a visible record.
        var databaseBackupLog = new DatabaseBackupLog()
        {
            DatabaseName = Db.Ado.Connection.Database,
            BackupStatus = DatabaseBackupStatus.InProgress.TypeCode,
            BackupTime = DateTime.Now,
            BackupType = DatabaseBackupType.Manu.TypeCode,
            Remark = string.Empty
        };

        try
        {
            // The returned identity is stored on the entity, so each later Updateable call
            // rewrites this same row.
            databaseBackupLog.Id = await Db.Insertable(databaseBackupLog).ExecuteReturnIdentityAsync();


            var (backupFilePath, errorMsg) = await BackupToFile();
            // BackupToFile returns an empty path when mysqldump is missing, and File.Exists fails
            // for that path. Any non-warning error text also counts as a failure, even if a file
            // was written.
            if (!File.Exists(backupFilePath) || errorMsg.IsNotNullOrEmpty())
            {
                databaseBackupLog.BackupStatus = DatabaseBackupStatus.Failed.TypeCode;
                databaseBackupLog.Remark = errorMsg;
                await Db.Updateable(databaseBackupLog).ExecuteCommandAsync();
                return Fail(errorMsg, false);
            }
            else
            {
                var fileInfo = new FileInfo(backupFilePath);

                databaseBackupLog.BackupFileName = fileInfo.Name;
                databaseBackupLog.BackupFilePath = backupFilePath;
                databaseBackupLog.BackupFileSize = fileInfo.Length;
                // A file that exists but is empty is marked Failed. For example, Length 0 gives
                // status Failed, remark 备份失败 and a Success result carrying false.
                databaseBackupLog.BackupStatus = fileInfo.Length == 0
                    ? DatabaseBackupStatus.Failed.TypeCode
                    : DatabaseBackupStatus.Success.TypeCode;
                databaseBackupLog.Remark = fileInfo.Length == 0 ? L.Text["备份失败"] : L.Text["备份成功"];
                // The row is saved before pruning. Pruning runs even when the new file is empty,
                // and that empty file counts toward the number of files kept.
                await Db.Updateable(databaseBackupLog).ExecuteCommandAsync();
                //删除旧备份文件
                DeleteOldBackup(fileInfo.DirectoryName);

                return Success(fileInfo.Length > 0);
            }
        }
        catch (Exception e)
        {
            Log.Error(e.ToString());
            databaseBackupLog.BackupStatus = DatabaseBackupStatus.Failed.TypeCode;
            // The exception message becomes both the row's Remark and the failure message. The
            // full exception goes only to the error log.
            databaseBackupLog.Remark = e.Message;
            await Db.Updateable(databaseBackupLog).ExecuteCommandAsync();
            return Fail(e.Message, false);
        }
        finally
        {
            // Each path writes an audit entry with the final state of the log entity, and this
            // happens before the flag is released.
            await _ISysLogServices.AuditAdd(nameof(DatabaseBackupLogServices), databaseBackupLog, "ManuBackup");
            IsRunningBackup = false;
        }
    }

    /// <summary>
    /// 定时任务备份
    /// </summary>
    [NonAction]
    public async Task<ResultDto<bool>> AutoBackup()
    {
        // [NonAction] keeps this method out of action routing. A null or false DB_AutoBackupDB
        // fails at once; otherwise the flow matches ManuBackup, except for type Auto and the audit
        // label AutoBackup.
        if (!_SystemConfig.DB_AutoBackupDB.GetValueOrDefault()) return Fail<bool>(L.Text["系统未启用自动备份数据库功能"]);
        if (IsRunningBackup)
        {
            return Fail(L.Text["系统正在备份数据库,请稍后重试"], false);
        }

        if (IsRunningRestore)
        {
            return Fail(L.Text["系统正在还原数据库,请稍后重试"], false);
        }

        IsRunningBackup = true;

        var databaseBackupLog = new DatabaseBackupLog()
        {
            DatabaseName = Db.Ado.Connection.Database,
            BackupStatus = DatabaseBackupStatus.InProgress.TypeCode,
            BackupTime = DateTime.Now,
            BackupType = DatabaseBackupType.Auto.TypeCode,
            Remark = string.Empty
        };

        try
        {
            databaseBackupLog.Id = await Db.Insertable(databaseBackupLog).ExecuteReturnIdentityAsync();


            var (backupFilePath, errorMsg) = await BackupToFile();
            if (!File.Exists(backupFilePath) || errorMsg.IsNotNullOrEmpty())
            {
                databaseBackupLog.BackupStatus = DatabaseBackupStatus.Failed.TypeCode;
                databaseBackupLog.Remark = errorMsg;
                await Db.Updateable(databaseBackupLog).ExecuteCommandAsync();
                return Fail(errorMsg, false);
            }
            else
            {
                var fileInfo = new FileInfo(backupFilePath);

                databaseBackupLog.BackupFileName = fileInfo.Name;
                databaseBackupLog.BackupFilePath = backupFilePath;
                databaseBackupLog.BackupFileSize = fileInfo.Length;
                databaseBackupLog.BackupStatus = fileInfo.Length == 0
                    ? DatabaseBackupStatus.Failed.TypeCode
                    : DatabaseBackupStatus.Success.TypeCode;
                databaseBackupLog.Remark = fileInfo.Length == 0 ? L.Text["备份失败"] : L.Text["备份成功"];
                await Db.Updateable(databaseBackupLog).ExecuteCommandAsync();
                //删除旧备份文件
                DeleteOldBackup(fileInfo.DirectoryName);

                return Success(fileInfo.Length > 0);
            }
        }
        catch (Exception e)
        {
            Log.Error(e.ToString());
            databaseBackupLog.BackupStatus = DatabaseBackupStatus.Failed.TypeCode;
            databaseBackupLog.Remark = e.Message;
            await Db.Updateable(databaseBackupLog).ExecuteCommandAsync();
            return Fail(e.Message, false);
        }
        finally
        {
            await _ISysLogServices.AuditAdd(nameof(DatabaseBackupLogServices), databaseBackupLog, "AutoBackup");
            IsRunningBackup = false;
        }
    }


    /// <summary>
    /// 更新备份数据库定时任务
    /// </summary>
    public async Task<ResultDto<bool>> UpdateBackupDatabaseJob()
    {
        // Uses the default function id from CheckPower.
        var result = await CheckPower();
        if (!result.Succeeded)
        {
            return result;
        }

        try
        {
            // The trigger id removed here is the same one added below, so repeated calls replace
            // the single trigger instead of adding more.
            var job = _ISchedulerFactory.GetJob("BackupDatabaseJob");
            job.RemoveTrigger("BackupDatabaseJob.Trigger.1");

            // A null DB_AutoBackupTime throws at Value. The catch below turns that into a failure
            // result, and by then the old trigger has already been removed.
            var backupTime = _SystemConfig.DB_AutoBackupTime!.Value;
            var sencods = backupTime.Second;
            var Minute = backupTime.Minute;
            var Hour = backupTime.Hour;
            // Only the hour, minute and second are used, in a six-field cron with seconds. For
            // example, 02:30:15 gives "15 30 2 * * ?", which fires daily at 02:30:15.
            var trigger = TriggerBuilder.Cron($"{sencods} {Minute} {Hour} * * ?", CronStringFormat.WithSeconds)
                .SetTriggerId("BackupDatabaseJob.Trigger.1");

            job.AddTrigger(trigger);
            return Success(true);
        }
        catch (Exception e)
        {
            return Fail(e.Message, false);
        }
    }

    /// <summary>
    /// 获取备份文件列表
    /// </summary>
    public async Task<ResultDto<List<DatabaseBackupFileDto>>> GetBackupFiles()
    {
        List<DatabaseBackupFileDto> backupFiles = [];
        try
        {
            // The backup folder is two levels above mysqldump plus "backup", as in BackupToFile.
            // For example, D:\MySql\bin\mysqldump.exe gives D:\MySql\backup, so listing and backup
            // see the same folder.
            var mysqlPath = _MySqlService.GetMysqlDumpPath();
            if (!File.Exists(mysqlPath))
            {
                // A missing mysqldump is reported as success with an empty list and a message, not
                // as a failure.
                return Success(backupFiles, L.Text["未找到备份文件"]);
            }

            //.../MySql/bin/MySqlDump.exe
            var backupFolder = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(mysqlPath))!, "backup");
            if (!Directory.Exists(backupFolder))
            {
                Directory.CreateDirectory(backupFolder);
            }

            var directory = new DirectoryInfo(backupFolder);
            // Only top-level *.sql files are listed. The folder is created first if absent, so a
            // first call returns the empty-list message.
            var allBackUpFiles = directory.GetFiles("*.sql");
            if (allBackUpFiles.Length == 0)
            {
                return Success(backupFiles, L.Text["未找到备份文件"]);
            }

            await Task.Delay(300);

            // Files are ordered newest first by creation time, which is the same order
            // DeleteOldBackup uses to choose which files to keep.
            foreach (var backupFile in allBackUpFiles.OrderByDescending(f => f.CreationTime))
            {
                backupFiles.Add(new DatabaseBackupFileDto()
                {
                    BackupFilePath = backupFile.FullName,
                    BackupFileName = backupFile.Name,
                    BackupFileSize = backupFile.Length
                });
            }

            return Success(backupFiles);
        }
        catch (Exception e)
        {
            return Fail(e.Message, backupFiles);
        }
    }


    /// <summary>
    /// 还原数据库
    /// </summary>
    public async Task<ResultDto<bool>> RestoreDatabase(DatabaseBackupFileDto backupFile)
    {
        var result = await CheckPower(SysFunctionsConsts.数据还原);
        if (!result.Succeeded)
        {
            return result;
        }
        
        // Beyond the function permission, the user id must equal "Admin", compared
        // case-insensitively.
        if (!_ICommonServices.GetUserId().Equals("Admin", StringComparison.OrdinalIgnoreCase))
        {
            return Fail(L.Text["只有系统管理员才有权限还原数据库"], false);
        }
        try
        {
            // The static single-slot semaphore serialises the check and set of the flags across
            // concurrent restore requests. It is released once the background task is launched, so
            // IsRunningRestore is what blocks further requests for the rest of the restore.
            await Semaphore.WaitAsync();
            if (IsRunningBackup)
            {
                return Fail(L.Text["系统正在备份数据库,请稍后重试"], false);
            }

            if (IsRunningRestore)
            {
                return Fail(L.Text["系统正在还原数据库,请稍后重试"], false);
            }

            IsRunningRestore = true;
            // Restore status is kept in the application config, reusing any existing entry field
            // by field. It is saved as InProgress before work starts, so GetRestoreLogs can report
            // it.
            var applicationConfig = await _ApplicationConfigService.GetConfigAsync();
            var databaseRestoreLog = applicationConfig.DatabaseRestoreLog;
            databaseRestoreLog ??= new DatabaseRestoreLogDto() { };
            databaseRestoreLog.DatabaseName = Db.Ado.Connection.Database;
            databaseRestoreLog.RestoreTime = DateTime.Now;
            databaseRestoreLog.RestoreStatus = DatabaseBackupStatus.InProgress.TypeCode;
            databaseRestoreLog.RestoreType = DatabaseBackupType.Manu.TypeCode;
            databaseRestoreLog.RestoreFileName = backupFile.BackupFileName;
            databaseRestoreLog.RestoreFilePath = backupFile.BackupFilePath;
            databaseRestoreLog.RestoreFileSize = backupFile.BackupFileSize;
            databaseRestoreLog.Remark = "InProgress";
            applicationConfig.DatabaseRestoreLog = databaseRestoreLog;
            await _ApplicationConfigService.SaveConfigAsync(applicationConfig);

            //异步执行
            _ = Task.Run(async () =>
            {
                // The task is not awaited: the request returns at once, and this task later
                // mutates and saves the same applicationConfig and databaseRestoreLog objects.
                try
                {
                    var (ok, errorMsg) = await StartRestore(backupFile);
                    // StartRestore returns false only when a precondition fails. After the command
                    // has run, a non-empty error text is what marks the restore as failed.
                    if (!ok || errorMsg.IsNotNullOrEmpty())
                    {
                        databaseRestoreLog.RestoreStatus = DatabaseBackupStatus.Failed.TypeCode;
                        databaseRestoreLog.Remark = errorMsg;
                        applicationConfig.DatabaseRestoreLog = databaseRestoreLog;
                        await _ApplicationConfigService.SaveConfigAsync(applicationConfig);
                        return;
                    }

                    databaseRestoreLog.RestoreStatus = DatabaseBackupStatus.Success.TypeCode;
                    databaseRestoreLog.Remark = "Success";
                    applicationConfig.DatabaseRestoreLog = databaseRestoreLog;
                    await _ApplicationConfigService.SaveConfigAsync(applicationConfig);

                    // These steps run after Success has been saved. If UpdateDb, InitSystemConfig
                    // or the SignalR broadcast throws, the catch rewrites the status as Failed.
                    await _IDbServices.UpdateDb();
                    await _ISystemConfigServices.InitSystemConfig();
                    
                    // Every connected client receives OnDatabasesRestored only after the database
                    // and system config have been reinitialised.
                    await _hubContext.Clients.All.SendAsync("OnDatabasesRestored");
                }
                catch (Exception e)
                {
                    Log.Error(e.ToString());
                    databaseRestoreLog.RestoreStatus = DatabaseBackupStatus.Failed.TypeCode;
                    databaseRestoreLog.Remark = e.Message;
                    applicationConfig.DatabaseRestoreLog = databaseRestoreLog;
                    await _ApplicationConfigService.SaveConfigAsync(applicationConfig);
                }
                finally
                {
                    await _ISysLogServices.AuditOther(nameof(DatabaseBackupLogServices),
                        databaseRestoreLog.ToJson(), "RestoreDatabase");
                    // The flag is cleared in the background task's finally block, so it stays set
                    // for the whole restore, long after the request has returned.
                    IsRunningRestore = false;
                }
            });


            // Success here means only that the restore was started. The outcome must be read later
            // through GetRestoreLogs.
            return Success(true, L.Text["系统已开始还原数据库,请稍后查看状态"]);
        }
        catch (Exception e)
        {
            Log.Error(e.ToString());
            return Fail(e.Message, false);
        }
        finally
        {
            Semaphore.Release();
        }
    }

    /// <summary>
    /// 获取还原日志
    /// </summary>
    public async Task<ResultDto<DatabaseRestoreLogDto>> GetRestoreLogs()
    {
        // When no restore has been recorded, an empty DTO is returned instead of null.
        var applicationConfig = await _ApplicationConfigService.GetConfigAsync();
        var databaseRestoreLog = applicationConfig.DatabaseRestoreLog;
        databaseRestoreLog ??= new DatabaseRestoreLogDto() { };
        return Success(databaseRestoreLog);
    }


    /// <summary>
    /// Static, so it is shared by every instance. Only RestoreDatabase acquires it.
    /// </summary>
    private static readonly SemaphoreSlim Semaphore = new SemaphoreSlim(1, 1);


    private async Task<(string backupFilePath, string errorMsg)> BackupToFile()
    {
        var mysqlPath = _MySqlService.GetMysqlDumpPath();
        if (!File.Exists(mysqlPath))
        {
            return (string.Empty, L.Text["MysqlDump不存在,备份失败"]);
        }

        // The connection string must list the database, user and password as its second, third and
        // fourth ';' segments, and each value is taken after the last '='. For example,
        // "server=h;database=db;uid=u;pwd=p" gives db, u and p. Fewer than four segments throws.
        var connStrs = Db.CurrentConnectionConfig.ConnectionString!.Split(';');
        var dbName = connStrs[1].Split('=').Last();
        var user = connStrs[2].Split('=').Last();
        var password = connStrs[3].Split('=').Last();

        //.../MySql/bin/MySqlDump.exe
        var backupFolder = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(mysqlPath))!, "backup");
        if (!Directory.Exists(backupFolder))
        {
            Directory.CreateDirectory(backupFolder);
        }

        //eg: D:\MySql\backup\db20260311175807123.sql
        var backupFilePath = Path.Combine(backupFolder, $"{dbName}{DateTime.Now:yyyyMMddHHmmssfff}.sql");
        //--quick           大表分块读取，不把整个表加载到内存，只占少量内存
        //--extended-insert 多行合一条INSERT语句，体积大幅缩小
        //--max_allowed_packet=64M 允许更大的数据包
        //--single-transaction 事务备份，不锁表，特别是大表或生产库
        //--net_buffer_length  设置传输时的缓冲区大小 
        //忽略日志表  --ignore-table={dbName}.{nameof(SysLog)}
        string backupCmd =
            $@"{mysqlPath} --quick --single-transaction --extended-insert --max_allowed_packet=67107840 --net_buffer_length=16384 --ignore-table={dbName}.{nameof(SysLog)} -u{user} -p{password} {dbName} >""{backupFilePath}""";
        // The dump is written through shell output redirection. The ignore-table option leaves
        // SysLog out of the file, so restoring it does not touch the existing SysLog table.
        var result = CmdHelper.ExecuteCmd(backupCmd);

        // Error text that contains "[Warning]" is discarded as a whole. Only other error text
        // makes the caller mark the backup as failed.
        if (result.error.Contains("[Warning]", StringComparison.OrdinalIgnoreCase))
            result.error = string.Empty;

        await Task.Delay(3000);
        return (backupFilePath, result.error);
    }

    //删除系统設置中配置的备份文件数量之外的旧备份文件
    private void DeleteOldBackup(string backupFolder)
    {
        try
        {
            var directory = new DirectoryInfo(backupFolder);
            var allBackUpFiles = directory.GetFiles("*.sql");
            // Nothing is deleted until the file count exceeds DB_BackupFileCount. For example,
            // with a count of 5 and 7 files, sorting newest first and skipping 5 deletes the two
            // oldest. A null count passes this check and then throws at Value, and that is only
            // logged.
            if (allBackUpFiles.Length <= _SystemConfig.DB_BackupFileCount)
                return;

            var backupFiles = allBackUpFiles.OrderByDescending(f => f.CreationTime);
            //el.已经存在从第一个开始计算 例如查询第3位开始，不包括第三位的话  e1.skip(3)
            foreach (var backupFile in backupFiles.Skip(_SystemConfig.DB_BackupFileCount!.Value).ToList())
            {
                // A failed delete stops the loop and is only logged, so the backup result is
                // unaffected.
                backupFile.Delete();
            }
        }
        catch (Exception e)
        {
            Log.Error(e.ToString());
        }
    }

    private async Task<(bool ok, string errorMsg)> StartRestore(DatabaseBackupFileDto backupFile)
    {
        // These checks use the caller's DTO. The size is the value the caller sent, not one
        // re-read from disk.
        if (!File.Exists(backupFile.BackupFilePath))
        {
            return (false, L.Text["备份文件不存在"]);
        }

        if (!backupFile.BackupFilePath.EndsWith(".sql", StringComparison.OrdinalIgnoreCase))
        {
            return (false, L.Text["备份文件格式错误"]);
        }

        if (backupFile.BackupFileSize <= 0)
        {
            return (false, L.Text["备份文件大小为0"]);
        }

        var mysqlPath = _MySqlService.GetMysqlDumpPath();
        if (!File.Exists(mysqlPath))
        {
            return (false, L.Text["MysqlDump不存在"]);
        }

        // The mysql client is resolved beside mysqldump with the same extension. For example,
        // ...\bin\mysqldump.exe gives ...\bin\mysql.exe.
        var mysql = Path.Combine(Path.GetDirectoryName(mysqlPath)!, "mysql" + Path.GetExtension(mysqlPath));
        if (!File.Exists(mysql))
        {
            return (false, L.Text["Mysql不存在"]);
        }

        // Requires the same connection string layout as BackupToFile.
        var connStrs = Db.CurrentConnectionConfig.ConnectionString!.Split(';');
        var dbName = connStrs[1].Split('=').Last();
        var user = connStrs[2].Split('=').Last();
        var password = connStrs[3].Split('=').Last();


        // The .sql file is fed to mysql through shell input redirection, into the database named
        // in the connection string.
        var restoreCmd =
            $@"{mysql} -u{user} -p{password} {dbName} <""{backupFile.BackupFilePath}""";
        var result = CmdHelper.ExecuteCmd(restoreCmd);
        
        // Warnings are logged and then cleared. The tuple below always returns true, so failure is
        // signalled only by the remaining error text.
        if (result.error.Contains("[Warning]", StringComparison.OrdinalIgnoreCase))
        {
            Log.Warning("Restore sql:" + Environment.NewLine + result.error);
            result.error = string.Empty;
        }
        await Task.Delay(5000);
        return (true, result.error);
    }

    /// <summary>
    /// 数据清理
    /// </summary>
    public async Task<ResultDto<bool>> DataClear()
    {
        try
        {
            // A transaction wraps the reset. Every row with ReplaceNo above zero gets ReplaceNo 0
            // and a fresh UpdateTime; rows already at zero are left untouched.
            await Db.Ado.BeginTranAsync();
            
            //防止卡片多次换号，导致号码溢出：清除卡片替换
            await Db.Updateable<KeyCardReplaceNo>()
                .SetColumns(k => k.ReplaceNo == 0)
                .SetColumns(k => k.UpdateTime == DateTime.Now)
                .Where(k => k.ReplaceNo > 0)
                .ExecuteCommandAsync();
            
            await Db.Ado.CommitTranAsync();
            return Success(true, L.Text["清理成功"]);
        }
        catch (Exception e)
        {
            // Any exception rolls back the reset, and the message is returned as the failure.
            await Db.Ado.RollbackTranAsync();
            return Fail(e.Message, false);
        }
    }
}
