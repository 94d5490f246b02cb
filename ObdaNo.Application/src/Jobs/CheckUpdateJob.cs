/*
 * Checks for a client update on each trigger and, when one downloads, stops the eWeb processes and
 * the named service and ends its own process. Its first run replaces its trigger with a ten-minute
 * one. Errors from the trigger change or the check are logged, and base.ExecuteAsync runs either
 * way.
 */
using Application;
using AutoUpdaterDotNET;
using ObdaNo.Domain.Shared.Jobs;
using Furion.DependencyInjection;
using Furion.Schedule;
using Infrastructure.Shared.Helpers;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;
using static Z.ExtensionMethods.VB.Extensions_459;
using static Z.ExtensionMethods.VB.Extensions_566;

namespace ObdaNo.Application.Jobs;

public class CheckUpdateJob : JobBase, ISingleton, IPrivateDependency
{
    public const string JobId = "CheckUpdateJob";
    public const string TriggerId = "CheckUpdateJob.Trigger.1";
    public static string ServiceName { get; set; } = "ObdaNo.Web.Service";
    public const int Period = 10000;
    /// <summary>
    /// 60000 × 10 = 600,000 ms, ten minutes, the period of the trigger UpdateTrigger installs.
    /// </summary>
    public const int Period2 = 60000*10;
    private AutoUpdatorServices _autoUpdatorService;
    private readonly ISchedulerFactory _schedulerFactory;
    public CheckUpdateJob(ISchedulerFactory schedulerFactory, AutoUpdatorServices autoUpdatorService) : base(schedulerFactory)
    {
        _autoUpdatorService = autoUpdatorService;
        _schedulerFactory = schedulerFactory;
    }

    public override async Task ExecuteAsync(JobExecutingContext context, CancellationToken stoppingToken)
    {
        try
        {
            UpdateTrigger();
            // Assigned only when no callback is set yet, so one already on the shared updater
            // service is kept.
            _autoUpdatorService.CheckUpdateCallback = _autoUpdatorService.CheckUpdateCallback ?? CheckUpdateCallback;
            _autoUpdatorService.CheckUpdate(CheckUpdateMode.client, true);
        }
        catch (Exception ex)
        {
            Log.Error(ex.ToString());
        }

        await base.ExecuteAsync(context, stoppingToken);
    }

    private void CheckUpdateCallback(AutoUpdaterDotNET.UpdateInfoEventArgs args)
    {
        if (args.Error.IsNotNull())
        {
            return;
        }

        if (!args.IsUpdateAvailable)
        {
            return;
        }

        // Two or more processes named eWeb make the update arguments request IsStartServiceUI.
        if (ProcessHelper.GetProcessesByName("eWeb").Count >= 2)
        {
            args.IsStartServiceUI = true;
        }

        args.ServiceName = ServiceName;

        // Blocks the callback until the download finishes; a false result is logged and everything
        // keeps running.
        bool ret = _autoUpdatorService.DownloadUpdate(args).GetAwaiter().GetResult();
        if (!ret)
        {
            Log.Information("检查更新失败");
            return;
        }

        ProcessHelper.KillProcess("eWeb");
        NssmHelper.StopService(ServiceName, out string errrorMessage);
        // Ends the current process; if KillMyself reports failure, Environment.Exit(0) ends it
        // instead.
        if (!ProcessHelper.KillMyself())
        {
            System.Environment.Exit(0);
        }
    }

    /// <summary>
    /// 更新触发器时间为10分钟
    /// </summary>
    private void UpdateTrigger()
    {
        var job = _schedulerFactory.GetJob(JobId);
        var trigger = job.GetTrigger(TriggerId);

        // Only a trigger with a blank description is replaced; the new one is described as
        // updated, so later runs leave it alone. A missing trigger makes the test false and
        // nothing changes.
        if (trigger?.Description.IsNullOrWhiteSpace() == true)
        {
            job.RemoveTrigger(TriggerId);
            TriggerBuilder triggerBuilder = TriggerBuilder.Period(Period2);
            triggerBuilder.SetDescription("updated");
            triggerBuilder.SetTriggerId(TriggerId);
            job.AddTrigger(triggerBuilder);
        }
    }
}
