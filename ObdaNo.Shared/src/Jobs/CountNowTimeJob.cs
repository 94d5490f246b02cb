using Furion.Schedule;
using ObdaNo.Domain.Shared.Jobs;

namespace ObdaNo.Shared.Jobs;

/// <summary>
/// 每秒发布当前时间
/// </summary>
public class CountNowTimeJob : JobBase, ISingleton
{
    public event Action<DateTime>? NowAction;

    public CountNowTimeJob(ISchedulerFactory schedulerFactory) : base(schedulerFactory) { }

    public override Task ExecuteAsync(JobExecutingContext context, CancellationToken stoppingToken)
    {
        NowAction?.Invoke(DateTime.Now);
        return base.ExecuteAsync(context, stoppingToken);
    }
}
