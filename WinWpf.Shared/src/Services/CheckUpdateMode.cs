namespace WinWpf.Shared.Services;

/// <summary>
/// 检查更新模式的枚举（按数值比较，0 到 2 不可改）
/// </summary>
public enum CheckUpdateMode
{
    /// <summary>
    /// 手动检查更新
    /// </summary>
    Manu = 0,

    /// <summary>
    /// 自动检查更新
    /// </summary>
    Auto = 1,

    /// <summary>
    /// 静默检查更新，有新版本时才提醒
    /// </summary>
    AutoSilent = 2,

    ManualCheck = Manu,
    QuietIfAvailable = AutoSilent,
}
