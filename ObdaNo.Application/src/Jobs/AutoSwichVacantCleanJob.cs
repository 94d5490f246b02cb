/*
 * Runs the automatic switch of rooms from vacant dirty to vacant clean on each scheduler trigger,
 * with at most one run active across all job instances. It does nothing while a database backup or
 * restore is running. base.ExecuteAsync follows only a switch that completed without an exception.
 */
using ObdaNo.Application.CommonServices.Databases;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.Shared.Jobs;
using Furion.DependencyInjection;
using Furion.Schedule;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ObdaNo.Application.Jobs;

/// <summary>
/// 脏房自动换空房
/// </summary>
public class AutoSwichVacantCleanJob : JobBase, ITransient, IPrivateDependency
{
    public const string JobId = "AutoSwichVacantCleanJob";
    public const string TriggerId = "AutoSwichVacantCleanJob.Trigger.1";
    public const int Period = 3000;
    /// <summary>
    /// Static, so one permit covers every transient instance; WaitAsync(0) returns false at once if
    /// a run is active, and that trigger is simply skipped.
    /// </summary>
    private static readonly SemaphoreSlim ExecutionLock = new(1, 1);
    private IRoomInfoServices _roomInfoServices;

    public AutoSwichVacantCleanJob(ISchedulerFactory schedulerFactory, IRoomInfoServices roomInfoServices)
    : base(schedulerFactory)
    {
        _roomInfoServices = roomInfoServices;
    }

    public override async Task ExecuteAsync(JobExecutingContext context, CancellationToken stoppingToken)
    {
        if (!await ExecutionLock.WaitAsync(0))
        {
            return;
        }

        try
        {
            if (DatabaseBackupLogServices.IsRunningBackup || DatabaseBackupLogServices.IsRunningRestore)
            {
                return;
            }

            await _roomInfoServices.AutoSwichVacantClean();
            await base.ExecuteAsync(context, stoppingToken);
        }
        catch (Exception ex)
        {
            // The waits happen before finally releases the permit, so triggers in that window are
            // skipped; a stopped database waits Period, 3000 ms.
            if (MySqlService.IsStopped(ex))
            {
                await Task.Delay(Period);
            }
            else if (MySqlService.IsMoreThanMaxUserConnections(ex))
            {
                await Task.Delay(10000);
            }
            else
            {
                Log.Error(ex.ToString());
                await Task.Delay(300);
            }
        }
        finally
        {
            ExecutionLock.Release();
        }
    }
}
