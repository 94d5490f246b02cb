// Stand-in for Furion.Schedule: the job contract and what a run is told.
namespace Furion.Schedule;

public interface IJob
{
    Task ExecuteAsync(JobExecutingContext context, CancellationToken stoppingToken);
}

/// <summary>What a run is handed; the project's jobs only pass it on.</summary>
public sealed class JobExecutingContext
{
    internal JobExecutingContext()
    {
    }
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
