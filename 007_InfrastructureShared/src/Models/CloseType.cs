namespace Infrastructure.Shared.Models
{
    /// <summary>
    /// 窗口关闭方式
    /// </summary>
    public enum CloseType
    {
        None,
        App,
        Hide,
        Logout,
        Exit,
        Minimize,
        Silence,
        Shutdown,
        StayOpen,
        SystemClose,
    }
}
