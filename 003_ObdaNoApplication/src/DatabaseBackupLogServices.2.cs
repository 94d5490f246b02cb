using Application;
using Domain.Model.Entities;
using Furion.Localization;
using System.IO.Compression;
using Application.Contracts;
using Domain.IRepository.Entities;
using Application.Contracts.Dtos;
using Application.Contracts.Dtos.Others;
using ObdaNo.Application.Contracts;
using ObdaNo.Application.Contracts.Dtos;
using ObdaNo.Application.Contracts.Dtos.Others;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models;
using ObdaNo.Domain.Shared;
using ObdaNo.Domain.Shared.Entities;
using Microsoft.AspNetCore.Http;

#nullable disable warnings
namespace ObdaNo.Application;

/// <summary>
/// 数据库备份日志服务
/// </summary>
public partial class DatabaseBackupLogServices : BaseServices<DatabaseBackupLog>, IDatabaseBackupLogServices
{
    /// <summary>
    /// 自动备份数据库
    /// </summary>
    public async Task<ResultDto<bool>> AutoBackup()
    {
        // Fails without touching the log when auto backup is off; a null setting counts as off.
        if (!sysSettings.DB_AutoBackupDB.GetValueOrDefault()) return Fail<bool>(L.Text["系统未启用自动备份数据库功能"]);
        if (IsRunningRestore) return Fail<bool>(L.Text["系统正在还原数据库,请稍后重试"]);
        // The flag check and set are not atomic, so two callers arriving together could both pass;
        // nothing here guards against that.
        if (IsRunningBackup) return Fail<bool>(L.Text["系统正在备份数据库,请稍后重试"]);
        // Set only after all three checks pass, and cleared in finally, so a failed or thrown run
        // never leaves backups blocked.
        IsRunningBackup = true;
        try
        {
            // 如果之前有正在备份的任务,那么将其标记为取消
            await Update(x => new() { BackupStatus = databaseBackupStatus.Cancelled.TypeCode, Remark = "Cancelled", UpdateUser = "System", UpdateTime = DateTime.Now }, x => x.BackupType == databaseBackupType.Auto.TypeCode && x.BackupStatus == databaseBackupStatus.InProgress.TypeCode);
            DatabaseBackupLog data = new()
            {
                DatabaseName = Db.Ado.Connection.Database,
                BackupTime = DateTime.Now,
                BackupType = databaseBackupType.Auto.TypeCode,
                CreateUser = "System",
                CreateTime = DateTime.Now
            };
            (string backupPath, string errorMessage) = await StartBackup();
            // A missing file or any error text counts as failure; the failed row is still saved
            // and audited before returning.
            if (!File.Exists(backupPath) || errorMessage.IsNotNullOrEmpty())
            {
                data.BackupStatus = databaseBackupStatus.Failed.TypeCode;
                data.Remark = errorMessage;
                await Add(data);
                await auditLogServices.AuditAdd(nameof(DatabaseBackupLogServices), data, "AutoBackup");
                return Fail<bool>(errorMessage);
            }
            FileInfo fileInfo = new(backupPath);
            data.BackupFileName = fileInfo.Name;
            data.BackupFilePath = backupPath;
            data.BackupFileSize = fileInfo.Length;
            // A zero-length file counts as a failed backup even though it exists, yet old backups
            // are still pruned after it.
            data.BackupStatus = fileInfo.Length == 0 ? databaseBackupStatus.Failed.TypeCode : databaseBackupStatus.Success.TypeCode;
            data.Remark = fileInfo.Length == 0 ? L.Text["备份失败"] : L.Text["备份成功"];
            await Add(data);
            await auditLogServices.AuditAdd(nameof(DatabaseBackupLogServices), data, "AutoBackup");
            // Pruning runs only after the new backup is recorded, in the folder that holds the new
            // file.
            DeleteOldBackup(fileInfo.DirectoryName);
            return Success(true, L.Text["备份数据库成功"]);
        }
        catch (Exception ex)
        {
            // Exceptions are logged and turned into a failed result instead of reaching the
            // scheduler.
            Serilog.Log.Error(ex.ToString());
            return Fail<bool>(ex.Message);
        }
        finally { IsRunningBackup = false; }
    }
}
