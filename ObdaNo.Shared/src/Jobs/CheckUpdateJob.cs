using Furion.Schedule;
using ObdaNo.Domain.Shared.Jobs;

namespace ObdaNo.Shared.Jobs;

/// <summary>
/// 定时检查更新：每次运行调用 JobFunc（顶部菜单的自动检查）
/// </summary>
public class CheckUpdateJob : JobBase, ISingleton
{
    public CheckUpdateJob(ISchedulerFactory schedulerFactory) : base(schedulerFactory) { }
}
