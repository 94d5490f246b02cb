// Stand-in for Furion.TimeCrontab: the cron formats TriggerBuilder.Cron understands (parsed with Cronos).
namespace Furion.TimeCrontab;

public enum CronStringFormat
{
    /// <summary>minute hour day month weekday</summary>
    Default,

    /// <summary>second minute hour day month weekday</summary>
    WithSeconds,
}
