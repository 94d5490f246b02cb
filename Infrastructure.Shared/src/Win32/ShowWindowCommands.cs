namespace Infrastructure.Shared.Win32
{
    /// <summary>
    /// ShowWindow / ShellExecute 的显示方式（SW_ 值）
    /// </summary>
    public enum ShowWindowCommands
    {
        Hide = 0,
        Normal = 1,
        ShowMinimized = 2,
        Maximize = 3,
        ShowNoActivate = 4,
        Show = 5,
        Minimize = 6,
        ShowMinNoActive = 7,
        ShowNA = 8,
        Restore = 9,
        ShowDefault = 10,
        ForceMinimize = 11,
    }
}
