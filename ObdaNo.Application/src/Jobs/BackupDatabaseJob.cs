/*
 * On each trigger, runs the automatic database backup and then the base job step. There is no
 * overlap guard or exception handling here, so an exception from AutoBackup leaves the method
 * before base.ExecuteAsync runs.
 */
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.Shared.Jobs;
using Furion.DependencyInjection;
using Furion.Schedule;
using System.Threading;
using System.Threading.Tasks;

namespace ObdaNo.Application.Jobs;

/// <summary>
/// 数据库备份任务
/// </summary>
public class BackupDatabaseJob : JobBase, ITransient, IPrivateDependency
{
    public const string JobId = "BackupDatabaseJob";
    public const string TriggerId = "BackupDatabaseJob.Trigger.1";
    private IDatabaseBackupLogServices _databaseBackupLogServices;

    public BackupDatabaseJob(ISchedulerFactory schedulerFactory, IDatabaseBackupLogServices databaseBackupLogServices)
    : base(schedulerFactory)
    {
        _databaseBackupLogServices = databaseBackupLogServices;
    }

    public override async Task ExecuteAsync(JobExecutingContext context, CancellationToken stoppingToken)
    {
        await _databaseBackupLogServices.AutoBackup();
        await base.ExecuteAsync(context, stoppingToken);
    }
}
