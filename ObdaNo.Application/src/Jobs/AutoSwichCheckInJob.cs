/*
 * Runs the automatic check-in room swap on each scheduler trigger and lets only one run proceed at
 * a time across all instances of the job. A run does nothing while a database backup or restore is
 * in progress. base.ExecuteAsync is reached only when the swap finishes without an exception.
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
/// 自动换房，并发控制避免死锁
/// </summary>
public class AutoSwichCheckInJob : JobBase, ITransient, IPrivateDependency
{
    public const string JobId = "AutoSwichCheckInJob";
    public const string TriggerId = "AutoSwichCheckInJob.Trigger.1";
    public const int Period = 3000;
    /// <summary>
    /// Static, so its single permit is shared by every transient instance; WaitAsync(0) returns
    /// false at once when another run holds it, so an overlapping trigger is dropped, not queued.
    /// </summary>
    private static readonly SemaphoreSlim ExecutionLock = new(1, 1);
    private IBillRoomsServices _billRoomsServices;

    public AutoSwichCheckInJob(ISchedulerFactory schedulerFactory, IBillRoomsServices billRoomsServices)
    : base(schedulerFactory)
    {
        _billRoomsServices = billRoomsServices;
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

            await _billRoomsServices.AutoSwichCheckIn();
            await base.ExecuteAsync(context, stoppingToken);
        }
        catch (Exception ex)
        {
            // These delays run while the permit is still held, so triggers firing during the wait
            // are skipped; a stopped database waits Period, 3000 ms.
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
