// Stand-in for Furion.Schedule: triggers (period in milliseconds, or cron via Cronos, in local time).
using Cronos;
using Furion.TimeCrontab;

namespace Furion.Schedule;

public sealed class TriggerBuilder
{
    private TriggerBuilder() { }

    internal long PeriodMilliseconds { get; private set; }

    internal CronExpression? CronExpression { get; private set; }

    internal string? TriggerId { get; private set; }

    internal string? Description { get; private set; }

    /// <summary>Fires every <paramref name="interval"/> milliseconds, the first time one interval after it is added.</summary>
    public static TriggerBuilder Period(long interval)
    {
        if (interval <= 0) throw new ArgumentOutOfRangeException(nameof(interval));
        return new TriggerBuilder { PeriodMilliseconds = interval };
    }

    public static TriggerBuilder Cron(string schedule, CronStringFormat format = CronStringFormat.Default) => new()
    {
        CronExpression = Cronos.CronExpression.Parse(schedule, format == CronStringFormat.WithSeconds ? CronFormat.IncludeSeconds : CronFormat.Standard),
    };

    public TriggerBuilder SetTriggerId(string triggerId)
    {
        TriggerId = triggerId;
        return this;
    }

    public TriggerBuilder SetDescription(string description)
    {
        Description = description;
        return this;
    }

    internal Trigger Build(string triggerId) => new(TriggerId ?? triggerId, Description, PeriodMilliseconds, CronExpression);
}

public static class Triggers
{
    public static TriggerBuilder PeriodSeconds(int interval) => TriggerBuilder.Period(interval * 1000L);

    /// <summary>Every second, on the second.</summary>
    public static TriggerBuilder Secondly() => TriggerBuilder.Cron("* * * * * *", CronStringFormat.WithSeconds);
}

public sealed class Trigger
{
    private readonly long _period;
    private readonly CronExpression? _cron;

    internal Trigger(string triggerId, string? description, long period, CronExpression? cron)
    {
        TriggerId = triggerId;
        Description = description;
        _period = period;
        _cron = cron;
        NextRunTime = Next(DateTime.Now);
    }

    public string TriggerId { get; }

    public string? Description { get; }

    public DateTime? NextRunTime { get; private set; }

    internal bool IsDue(DateTime now) => NextRunTime <= now;

    internal void Advance(DateTime now)
    {
        NextRunTime = Next(now);
    }

    private DateTime? Next(DateTime from)
    {
        if (_cron == null)
        {
            return from.AddMilliseconds(_period);
        }
        return _cron.GetNextOccurrence(new DateTimeOffset(from), TimeZoneInfo.Local)?.LocalDateTime;
    }
}
