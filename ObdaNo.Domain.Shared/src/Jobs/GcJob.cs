/*
 * Job that forces garbage collection on each run, then hands off to the base so any JobFunc also
 * runs.
 */
using Furion.DependencyInjection;
using Furion.Schedule;

namespace ObdaNo.Domain.Shared.Jobs;

public class GcJob : JobBase, ITransient
{
    public const string JobId = "GcJob";
    public const string TriggerId = "GcJob.Trigger.1";
    public const int Period = 1000;

    public GcJob(ISchedulerFactory schedulerFactory) : base(schedulerFactory) { }

    public override Task ExecuteAsync(JobExecutingContext context, CancellationToken stoppingToken)
    {
        GC.Collect();
        // Waiting for finalizers and then collecting again reclaims objects that finalization
        // released.
        GC.WaitForPendingFinalizers();
        GC.Collect();

        return base.ExecuteAsync(context, stoppingToken);
    }
}
