/*
 * Base for scheduled jobs whose work is the JobFunc delegate callers set. Run and Dispose look up
 * the job's scheduler in the factory; Dispose drops the delegate and removes that job.
 */
using Furion.DependencyInjection;
using Furion.Schedule;

namespace ObdaNo.Domain.Shared.Jobs;

[Injection(Pattern = InjectionPatterns.Self)]
public abstract class JobBase : IJob
{
    private readonly ISchedulerFactory _schedulerFactory;
    public Func<JobExecutingContext, CancellationToken, Task>? JobFunc;

    protected JobBase(ISchedulerFactory schedulerFactory) { _schedulerFactory = schedulerFactory; }

    public virtual Task ExecuteAsync(JobExecutingContext context, CancellationToken stoppingToken) =>
        JobFunc?.Invoke(context, stoppingToken) ?? Task.CompletedTask;

    /// <summary>
    /// Matches the first job registered under this instance's runtime type name, or returns null.
    /// </summary>
    public IScheduler? GetScheduler() => _schedulerFactory
        .GetJobs()
        .FirstOrDefault(schedular => schedular.GetJobDetail().JobType == GetType().FullName);

    public void Run() => GetScheduler()?.Run();

    public virtual void Dispose()
    {
        JobFunc = null;

        var scheduler = GetScheduler();
        if (scheduler != null)
            _schedulerFactory.RemoveJob(scheduler);
    }
}
