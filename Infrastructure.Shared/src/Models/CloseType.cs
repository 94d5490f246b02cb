namespace Infrastructure.Shared.Models
{
    /// <summary>
    /// 窗口关闭方式（视图基类按 Exit、Minimize、Silence、Shutdown 处理；其余名称按含义对应）
    /// </summary>
    public enum CloseType
    {
        /// <summary>
        /// 只关闭本窗口
        /// </summary>
        Exit,

        /// <summary>
        /// 关闭时隐藏窗口
        /// </summary>
        Minimize,

        /// <summary>
        /// 关闭窗口并退出程序
        /// </summary>
        Silence,

        /// <summary>
        /// 窗口关闭后退出程序
        /// </summary>
        Shutdown,

        Hide = Minimize,
        Logout = Exit,
        StayOpen = Exit,
        None = Silence,
        App = Silence,
        SystemClose = Silence,
    }
}
