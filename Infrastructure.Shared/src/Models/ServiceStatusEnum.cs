namespace Infrastructure.Shared.Models
{
    /// <summary>
    /// Windows 服务状态。顺序有意义：不大于 SERVICE_ERROR（1）表示未安装或无效；
    /// 两个 PENDING 成员按名称与 nssm 的输出比对，名称和值须唯一。
    /// </summary>
    public enum ServiceStatusEnum
    {
        NotInstalled = 0,
        UnknownError = 1,
        SERVICE_ERROR = UnknownError,
        Stopped = 2,
        SERVICE_STOPPED = Stopped,
        Running = 3,
        SERVICE_RUNNING = Running,
        Paused = 4,
        SERVICE_START_PENDING = 5,
        SERVICE_STOP_PENDING = 6,
        Starting = 7,
        Stopping = 8,
        Pending = 9,
    }
}
