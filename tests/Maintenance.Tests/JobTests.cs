using System.IO.Compression;
using Furion.Schedule;
using ObdaNo.Application.Contracts;
using ObdaNo.Application.Jobs;
using ObdaNo.Domain.Shared;

namespace Maintenance.Tests;

public class JobTests
{
    [Fact]
    public async Task The_upload_log_job_posts_the_zipped_logs_to_the_cloud_server_the_setting_names()
    {
        var logs = Path.Combine(AppContext.BaseDirectory, "logs");
        Directory.CreateDirectory(logs);
        await File.WriteAllTextAsync(Path.Combine(logs, "upload-test.txt"), "a log line");
        await using var admin = Host.As("Admin");

        admin.Get<ISchedulerFactory>().GetJob(UploadLogJob.JobId)!.Run();

        Assert.True(await Host.Eventually(() => Task.FromResult(!Host.Uploads.IsEmpty), 15));
        var (name, bytes) = Host.Uploads.First();
        Assert.Equal("logs.zip", name);
        using var zip = new ZipArchive(new MemoryStream(bytes));
        Assert.Contains(zip.Entries, e => e.Name == "upload-test.txt");
    }

    [Fact]
    public async Task The_backup_job_writes_an_auto_backup_and_none_while_auto_backup_is_off()
    {
        await using var admin = Host.As("Admin");
        var backups = admin.Get<IDatabaseBackupLogServices>();
        var config = admin.Get<SystemConfig>();
        var status = admin.Get<DatabaseBackupStatus>();
        var auto = admin.Get<DatabaseBackupType>().Auto.TypeCode;
        var lastId = (await backups.Query()).Select(l => l.Id).DefaultIfEmpty().Max();

        config.DB_AutoBackupDB = false;
        try
        {
            Assert.False((await backups.AutoBackup()).Succeeded);
            Assert.Empty(await backups.Query(l => l.Id > lastId));
        }
        finally
        {
            config.DB_AutoBackupDB = true;
        }

        admin.Get<ISchedulerFactory>().GetJob(BackupDatabaseJob.JobId)!.Run();
        Assert.True(await Host.Eventually(async () => (await backups.Query(l => l.Id > lastId && l.BackupType == auto)).Any(l => l.BackupStatus == status.Success.TypeCode), 30));
    }
}
