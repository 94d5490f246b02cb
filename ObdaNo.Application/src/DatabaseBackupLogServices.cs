/*
 * Runs manual database backups in the background and restores an old database, on Windows
 * optionally as the logged-in session user. StartBackup checks permission, takes Semaphore,
 * refuses while IsRunningRestore or IsRunningBackup is set, records an InProgress log row and
 * hands that row to ExecuteBackup on the thread pool. ExecuteBackup writes the final status onto
 * the row and clears IsRunningBackup. RestoreOldDatabase sets IsRunningRestore for its whole run,
 * which blocks new backups.
 */
using Application ;
using Application.Contracts ;
using Application.Contracts.Dtos;
using Domain.Shared ;
using ObdaNo.Application.Contracts.Dtos.Others;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using Furion.DependencyInjection ;
using Furion.Localization ;
using Infrastructure .Shared .Helpers ;
using System ;
using System . Security . Principal ;
using System . Threading . Tasks ;

namespace ObdaNo . Application ;

public partial class DatabaseBackupLogServices : BaseServices<DatabaseBackupLog> , IDatabaseBackupLogServices , ITransient
{
    /// <summary>
    /// Returns as soon as the backup is queued. IsRunningBackup stays set after this method returns
    /// and is cleared only by ExecuteBackup.
    /// </summary>
    public async Task<ResultDto<bool>> StartBackup ()
    {
        var checkPowerResult = await CheckPower () ;
        if ( ! checkPowerResult . Succeeded )
            return checkPowerResult ;

        try
        {
            // The flag checks and setting IsRunningBackup happen while holding Semaphore, so two
            // concurrent calls cannot both pass the checks.
            await Semaphore . WaitAsync () ;

            if ( IsRunningRestore )
                return Fail<bool> ( L . Text [ "系统正在还原数据库,请稍后重试" ] ) ;

            if ( IsRunningBackup )
                return Fail<bool> ( L . Text [ "系统正在备份数据库,请稍后重试" ] ) ;

            IsRunningBackup = true ;
            // Marks any manual row still InProgress as Cancelled, so the row inserted next is the
            // only manual InProgress row. Automatic rows are not touched.
            await Update ( d => new DatabaseBackupLog { BackupStatus = DatabaseBackupStatus . Cancelled . TypeCode, Remark = "Cancelled" , UpdateUser = CommonService . GetUserId () , UpdateTime = DateTime . Now }
                            , d => d . BackupType == DatabaseBackupType . Manu . TypeCode && d . BackupStatus == DatabaseBackupStatus . InProgress . TypeCode ) ;

            var databaseBackupLog = new DatabaseBackupLog ( )
            {
                DatabaseName = Db . Ado . Connection . Database ,
                BackupTime = DateTime . Now ,
                BackupType = DatabaseBackupType . Manu . TypeCode ,
                BackupStatus = DatabaseBackupStatus . InProgress . TypeCode ,
                Remark = "InProgress" ,
                CreateUser = CommonService . GetUserId () ,
                CreateTime = DateTime . Now
            } ;

            // The generated Id is stored on the entity because ExecuteBackup's final Updateable
            // finds the row by its key.
            databaseBackupLog . Id = await Add ( databaseBackupLog ) ;

            // Fire-and-forget: Semaphore is released when this method returns, but IsRunningBackup
            // remains true, so further starts are refused until the backup finishes.
            _ = Task . Run ( async ( ) =>
             {
                 await ExecuteBackup ( databaseBackupLog ) ;
             } ) ;

            return Success ( true , L . Text [ "系统已开始备份数据库,请稍后刷新状态" ] ) ;
        }
        catch ( Exception ex )
        {
            Serilog . Log . Error ( ex . ToString ( ) ) ;
            return Fail<bool> ( ex . Message ) ;
        }
        finally
        {
            Semaphore . Release () ;
        }
    }

    /// <summary>
    /// The finally block resets IsRunningRestore on every exit, including the early returns and the
    /// impersonated path.
    /// </summary>
    public async Task<ResultDto> RestoreOldDatabase ( MigrateOldDataDto migrateOldDataDto )
    {
        if ( IsRunningRestore )
            return Fail ( L . Text [ "系统正在还原数据库,请稍后重试" ] ) ;
        try
        {
            //进入函数就设置为true,避免重入
            IsRunningRestore = true ;
            // Impersonation exists only on Windows; elsewhere the import runs as the service's own user.
            if ( ! OperatingSystem . IsWindows () )
                return await RestoreOldDatabaseCore ( migrateOldDataDto ) ;
            using ( var currentIdentity = WindowsIdentity . GetCurrent () )
            {
                var sessionid = migrateOldDataDto . WindowsSessionId;
                // Impersonation is used only when the request asks for Windows auth, supplies a
                // session id, and the process runs as LocalSystem. Otherwise the import runs under
                // the process's own identity.
                if ( migrateOldDataDto . UseWindowAuth && sessionid . HasValue && currentIdentity . IsSystem )
                {
                    // A failed lookup or a null token ends the restore with the localized message
                    // followed by the returned error text.
                    if(!WinAPI_Interop . TryGetUserToken ( sessionid.Value , out var userToken , out var error ) 
                            || userToken == null)
                    {
                        return Fail ( $"{L.Text["无法获取当前登录用户身份"]}: {error}" );
                    }

                    // The restore is awaited inside the using block, so the token stays open until
                    // RestoreOldDatabaseCore has finished under it.
                    using(userToken)
                    {
                        Serilog.Log.Information("RestoreOldDatabase: 模拟当前登陆用户身份执行导入");
                        return await WindowsIdentity . RunImpersonatedAsync ( userToken , async ( ) =>
                        {
                                return await RestoreOldDatabaseCore ( migrateOldDataDto ) ;
                        } ) ;
                    }
                }

                Serilog.Log.Information("RestoreOldDatabase: 使用当前登录用户身份执行导入");
                return await RestoreOldDatabaseCore ( migrateOldDataDto ) ;
            }
        }
        catch ( Exception ex )
        {
            Serilog.Log.Error($"RestoreOldDatabase: {ex}");
            return Fail( ex.Message );
        }
        finally
        {
            IsRunningRestore = false ;
        }
    }

    /// <summary>
    /// Runs the dump for a log row already written by StartBackup and records the outcome on it.
    /// </summary>
    private async Task ExecuteBackup ( DatabaseBackupLog databaseBackupLog )
    {
        try
        {
            var ( backupFilePath , errorMsg ) = await BackupToFile () ;
            // A missing file or any error text marks the row Failed, and the Remark holds that
            // error text.
            if ( ! File . Exists ( backupFilePath ) || errorMsg . IsNotNullOrEmpty () )
            {
                databaseBackupLog . BackupStatus = DatabaseBackupStatus . Failed . TypeCode ;
                databaseBackupLog . Remark = errorMsg ;
            }
            else
            {
                var fileInfo = new FileInfo ( backupFilePath ) ;
                databaseBackupLog . BackupFileName = fileInfo . Name ;
                databaseBackupLog . BackupFilePath = backupFilePath ;
                databaseBackupLog . BackupFileSize = fileInfo . Length ;
                // A file that exists but is empty still counts as failed. For example, a length of
                // 0 gives status Failed and the "backup failed" remark.
                databaseBackupLog . BackupStatus = fileInfo . Length == 0 ? DatabaseBackupStatus . Failed . TypeCode : DatabaseBackupStatus . Success . TypeCode ;
                databaseBackupLog . Remark = fileInfo . Length == 0 ? L . Text [ "备份失败" ] : L . Text [ "备份成功" ] ;
                // Old backups are pruned only from the folder of a file that was actually
                // produced.
                DeleteOldBackup ( fileInfo . DirectoryName ) ;
            }
        }
        catch ( Exception ex )
        {
            Serilog . Log . Error ( ex . ToString ( ) ) ;
            databaseBackupLog . BackupStatus = DatabaseBackupStatus . Failed . TypeCode ;
            databaseBackupLog . Remark = ex . Message ;
        }
        finally
        {
            // Persists whichever status was set, then audits it. IsRunningBackup is cleared last,
            // so a new backup cannot start before this row is saved.
            await Db . Updateable ( databaseBackupLog ) . ExecuteCommandAsync () ;
            await _ISysLogServices . AuditAdd ( nameof ( DatabaseBackupLogServices ) , databaseBackupLog , "StartBackup" ) ;
            IsRunningBackup = false ;
        }
    }
}
