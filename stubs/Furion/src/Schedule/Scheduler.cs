// Stand-in for Furion.Schedule: an in-process scheduler. Each run takes the job instance from the container
// (so a singleton job is the very instance others were handed), in a scope of its own; a job runs at most once
// at a time (a trigger that fires during a run is skipped). Failures are logged under "System.Logging.ScheduleService".
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Furion.Schedule;

public interface IScheduler
{
    JobDetail GetJobDetail();

    Trigger? GetTrigger(string triggerId);

    void AddTrigger(TriggerBuilder triggerBuilder);

    void RemoveTrigger(string triggerId);

    /// <summary>Runs the job now (unless it is running).</summary>
    void Run();
}

public interface ISchedulerFactory
{
    /// <summary>Adds a job; an id already there is left as it is.</summary>
    void AddJob<TJob>(string jobId, params TriggerBuilder[] triggerBuilders) where TJob : class, IJob;

    IScheduler? GetJob(string jobId);

    IEnumerable<IScheduler> GetJobs();

    void RemoveJob(IScheduler scheduler);

    void RemoveJob(string jobId);
}

internal sealed class Scheduler : IScheduler
{
    private readonly SchedulerFactory _factory;
    private readonly Type _jobType;
    private readonly List<Trigger> _triggers = [];
    private int _running;

    public Scheduler(SchedulerFactory factory, string jobId, Type jobType, IEnumerable<TriggerBuilder> triggers)
    {
        _factory = factory;
        _jobType = jobType;
        Detail = new JobDetail(jobId, jobType);
        foreach (var trigger in triggers)
        {
            AddTrigger(trigger);
        }
    }

    public JobDetail Detail { get; }

    public bool Removed { get; set; }

    public JobDetail GetJobDetail() => Detail;

    public Trigger? GetTrigger(string triggerId)
    {
        lock (_triggers) return _triggers.FirstOrDefault(t => t.TriggerId == triggerId);
    }

    public void AddTrigger(TriggerBuilder triggerBuilder)
    {
        lock (_triggers)
        {
            var trigger = triggerBuilder.Build($"{Detail.JobId}_trigger{_triggers.Count + 1}");
            _triggers.RemoveAll(t => t.TriggerId == trigger.TriggerId);
            _triggers.Add(trigger);
        }
        _factory.Wake();
    }

    public void RemoveTrigger(string triggerId)
    {
        lock (_triggers) _triggers.RemoveAll(t => t.TriggerId == triggerId);
    }

    public void Run() => Start();

    /// <summary>Advances the due triggers and starts a run when one was due.</summary>
    internal void Tick(DateTime now)
    {
        var fired = false;
        lock (_triggers)
        {
            foreach (var trigger in _triggers.Where(t => t.IsDue(now)))
            {
                trigger.Advance(now);
                fired = true;
            }
        }
        if (fired)
        {
            Start();
        }
    }

    internal DateTime? NextRunTime()
    {
        lock (_triggers) return _triggers.Min(t => t.NextRunTime);
    }

    private void Start()
    {
        if (Removed || Interlocked.CompareExchange(ref _running, 1, 0) != 0)
        {
            return;
        }
        _ = Task.Run(async () =>
        {
            try
            {
                using var scope = _factory.Services.CreateScope();
                var job = (IJob)(scope.ServiceProvider.GetService(_jobType) ?? ActivatorUtilities.CreateInstance(scope.ServiceProvider, _jobType));
                await job.ExecuteAsync(new JobExecutingContext(), _factory.Stopping);
            }
            catch (Exception ex)
            {
                _factory.Logger.LogError(ex, "Job {JobId} failed", Detail.JobId);
            }
            finally
            {
                Interlocked.Exchange(ref _running, 0);
            }
        });
    }
}

internal sealed class SchedulerFactory : ISchedulerFactory
{
    private readonly List<Scheduler> _jobs = [];
    private readonly SemaphoreSlim _wake = new(0);

    public SchedulerFactory(IServiceProvider services, ILoggerFactory loggerFactory, IEnumerable<ScheduleOptionsBuilder> options)
    {
        Services = services;
        Logger = loggerFactory.CreateLogger("System.Logging.ScheduleService");
        foreach (var (jobId, type, triggers) in options.SelectMany(o => o.Jobs))
        {
            Add(jobId, type, triggers);
        }
    }

    public IServiceProvider Services { get; }

    public ILogger Logger { get; }

    public CancellationToken Stopping { get; set; }

    public void AddJob<TJob>(string jobId, params TriggerBuilder[] triggerBuilders) where TJob : class, IJob =>
        Add(jobId, typeof(TJob), triggerBuilders);

    private void Add(string jobId, Type type, IEnumerable<TriggerBuilder> triggers)
    {
        lock (_jobs)
        {
            if (_jobs.Any(j => j.Detail.JobId == jobId))
            {
                return;
            }
            _jobs.Add(new Scheduler(this, jobId, type, triggers));
        }
        Wake();
    }

    public IScheduler? GetJob(string jobId)
    {
        lock (_jobs) return _jobs.FirstOrDefault(j => j.Detail.JobId == jobId);
    }

    public IEnumerable<IScheduler> GetJobs()
    {
        lock (_jobs) return _jobs.ToList();
    }

    public void RemoveJob(IScheduler scheduler) => RemoveJob(scheduler.GetJobDetail().JobId);

    public void RemoveJob(string jobId)
    {
        lock (_jobs)
        {
            foreach (var job in _jobs.Where(j => j.Detail.JobId == jobId))
            {
                job.Removed = true;
            }
            _jobs.RemoveAll(j => j.Detail.JobId == jobId);
        }
    }

    internal void Wake() => _wake.Release();

    /// <summary>The loop the hosted service runs: fires the due triggers, then sleeps until the next one (at most a second).</summary>
    internal async Task RunAsync(CancellationToken stoppingToken)
    {
        Stopping = stoppingToken;
        while (!stoppingToken.IsCancellationRequested)
        {
            var now = DateTime.Now;
            List<Scheduler> jobs;
            lock (_jobs) jobs = _jobs.ToList();
            foreach (var job in jobs)
            {
                job.Tick(now);
            }
            var next = jobs.Select(j => j.NextRunTime()).Where(t => t != null).Min();
            var wait = next == null ? TimeSpan.FromSeconds(1) : next.Value - DateTime.Now;
            if (wait > TimeSpan.FromSeconds(1)) wait = TimeSpan.FromSeconds(1);
            if (wait < TimeSpan.Zero) wait = TimeSpan.Zero;
            try
            {
                await _wake.WaitAsync(wait, stoppingToken);
            }
            catch (OperationCanceledException)
            {
                return;
            }
        }
    }
}
