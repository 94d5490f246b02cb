using ObdaNo.Application;
using ObdaNo.Application.Contracts;
using ObdaNo.Application.Contracts.Dtos.DataManagers;
using ObdaNo.Application.Contracts.Dtos.Others;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;

namespace Maintenance.Tests;

public class BackupTests
{
    private static async Task<DatabaseBackupLog> Backup(IDatabaseBackupLogServices backups)
    {
        var result = await backups.ManuBackup();
        Assert.True(result.Succeeded, result.Errors?.ToString());
        return (await backups.Query()).OrderByDescending(l => l.Id).First();
    }

    [Fact]
    public async Task A_manual_backup_writes_a_dump_file_of_the_own_database_and_a_log_row()
    {
        await using var admin = Host.As("Admin");
        var log = await Backup(admin.Get<IDatabaseBackupLogServices>());

        Assert.Equal(admin.Get<DatabaseBackupStatus>().Success.TypeCode, log.BackupStatus);
        Assert.Equal(admin.Get<DatabaseBackupType>().Manu.TypeCode, log.BackupType);
        Assert.Equal(Path.Combine(Host.MysqlFolder, "backup", log.BackupFileName!), log.BackupFilePath);
        Assert.StartsWith(Host.DbName, log.BackupFileName);
        Assert.Equal(new FileInfo(log.BackupFilePath!).Length, log.BackupFileSize);
        Assert.Contains("CREATE TABLE `roominfo`", await File.ReadAllTextAsync(log.BackupFilePath!), StringComparison.OrdinalIgnoreCase);
    }

    [Fact]
    public async Task A_restore_of_the_backup_brings_back_a_row_deleted_after_it()
    {
        await using var admin = Host.As("Admin");
        var backups = admin.Get<IDatabaseBackupLogServices>();
        var roomTypes = admin.Get<IRoomTypeServices>();
        var code = "R" + Host.Code();
        await roomTypes.Add(new RoomType { TypeCode = code, TypeName = "restore" });
        var log = await Backup(backups);
        await roomTypes.Delete(t => t.TypeCode == code);
        Assert.Empty(await roomTypes.Query(t => t.TypeCode == code));

        // The client picks the file from the backup folder's list.
        var file = (await backups.GetBackupFiles()).Data!.Single(f => f.BackupFilePath == log.BackupFilePath);
        var started = await backups.RestoreDatabase(file);
        Assert.True(started.Succeeded, started.Errors?.ToString());
        var status = admin.Get<DatabaseBackupStatus>();
        // The flag drops once the restore, UpdateDb and InitSystemConfig are through.
        Assert.True(await Host.Eventually(() => Task.FromResult(!DatabaseBackupLogServices.IsRunningRestore), 60));

        Assert.Equal(status.Success.TypeCode, (await backups.GetRestoreLogs()).Data!.RestoreStatus);
        Assert.Single(await roomTypes.Query(t => t.TypeCode == code));
    }

    [Fact]
    public async Task Only_the_Admin_may_restore_even_with_the_restore_right()
    {
        var operatorId = "O" + Host.Code();
        await using var scope = Host.As(operatorId);
        await scope.Get<ISysOperatorPowerServices>().Add(new SysOperatorPower { OperatorID = operatorId, FuncID = 6 });
        var refused = await scope.Get<IDatabaseBackupLogServices>().RestoreDatabase(new DatabaseBackupFileDto());
        Assert.False(refused.Succeeded);
        Assert.Contains("只有系统管理员", refused.Errors?.ToString());
    }

    [Fact]
    public async Task Data_clear_resets_every_card_replace_number()
    {
        await using var admin = Host.As("Admin");
        var replaceNos = admin.Get<IKeyCardReplaceNoServices>();
        await replaceNos.Add(new KeyCardReplaceNo { CardTypeCode = 1, ReplaceNo = 7 });
        await replaceNos.Add(new KeyCardReplaceNo { CardTypeCode = 2, ReplaceNo = 255 });

        var cleared = await admin.Get<IDatabaseBackupLogServices>().DataClear();

        Assert.True(cleared.Succeeded, cleared.Errors?.ToString());
        Assert.All(await replaceNos.Query(), k => Assert.Equal(0, k.ReplaceNo));
    }

    [Fact]
    public async Task An_Access_database_fails_as_a_failed_connection_on_this_host()
    {
        await using var admin = Host.As("Admin");
        var file = Path.GetTempFileName();
        try
        {
            var result = await admin.Get<IDatabaseBackupLogServices>().RestoreOldDatabase(
                new MigrateOldDataDto { DbType = "Access", AccessDbFile = file, DbPwd = "x" });
            Assert.False(result.Succeeded);
            Assert.Contains("旧系统数据库连接失败", result.Errors?.ToString());
        }
        finally
        {
            File.Delete(file);
        }
    }
}
