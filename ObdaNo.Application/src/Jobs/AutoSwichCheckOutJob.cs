/*
 * Runs the automatic check-out of bill rooms without a card on each scheduler trigger and allows
 * only one run at a time across all job instances. During a database backup or restore the run
 * returns without work. base.ExecuteAsync is called only after the check-out completes without
 * throwing.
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
/// 自动退房---HotelSetting中入住类型为非会员卡入住，销房方式为到时间自动退房
/// </summary>
public class AutoSwichCheckOutJob : JobBase, ITransient, IPrivateDependency
{
    public const string JobId = "AutoSwichCheckOutJob";
    public const string TriggerId = "AutoSwichCheckOutJob.Trigger.1";
    public const int Period = 3000;
    /// <summary>
    /// Shared by all instances because it is static; WaitAsync(0) fails immediately while a run is
    /// active, so extra triggers are skipped instead of waiting.
    /// </summary>
    private static readonly SemaphoreSlim ExecutionLock = new(1, 1);
    private IMakeCardRecordServices _makeCardRecordServices;

    public AutoSwichCheckOutJob(ISchedulerFactory schedulerFactory, IMakeCardRecordServices makeCardRecordServices)
    : base(schedulerFactory)
    {
        _makeCardRecordServices = makeCardRecordServices;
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
                // Returning here still passes through finally, so the permit is released for the
                // next trigger.
                return;
            }

            await _makeCardRecordServices.AutoCheckOutBillRoomWithOutCard();
            await base.ExecuteAsync(context, stoppingToken);
        }
        catch (Exception ex)
        {
            // The permit stays held through these waits, blocking overlapping triggers; a stopped
            // database waits Period (3000 ms) and too many connections waits 10 s.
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
