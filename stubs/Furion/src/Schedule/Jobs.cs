// Stand-in for Furion.Schedule: the job contract and what a run is told.
namespace Furion.Schedule;

public interface IJob
{
    Task ExecuteAsync(JobExecutingContext context, CancellationToken stoppingToken);
}

public sealed class JobExecutingContext
{
    internal JobExecutingContext(string jobId, string? triggerId, DateTime occurrenceTime, IServiceProvider serviceProvider)
    {
        JobId = jobId;
        TriggerId = triggerId;
        OccurrenceTime = occurrenceTime;
        ServiceProvider = serviceProvider;
    }

    public string JobId { get; }

    /// <summary>The trigger that fired, null for a run started by IScheduler.Run().</summary>
    public string? TriggerId { get; }

    public DateTime OccurrenceTime { get; }

    public IServiceProvider ServiceProvider { get; }
}

public sealed class JobDetail
{
    internal JobDetail(string jobId, Type type)
    {
        JobId = jobId;
        JobType = type.FullName!;
    }

    public string JobId { get; }

    /// <summary>Full name of the job class.</summary>
    public string JobType { get; }
}
