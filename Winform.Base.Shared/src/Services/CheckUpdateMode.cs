using Infrastructure.Shared;
using Infrastructure.Shared.Configs;
using Winform.Base.Shared.Config;
using Z.ExtensionMethods;

namespace Winform.Base.Shared.Services;

/// <summary>
/// 检查更新模式的枚举
/// </summary>
public enum CheckUpdateMode
{
    /// <summary>
    /// 手动触发，无感模式："手动检查更新"，用于主菜单项，只有有新版时才提醒
    /// </summary>
    Manu = 0,

    /// <summary>
    /// 自动检查更新模式, 提前接起来，先升级后打开
    /// </summary>
    Auto = 1,

    /// <summary>
    /// 自动静悄悄检查更新，进程启动的时候自动检查.检查完成后才弹窗提醒
    /// </summary>
    AutoSilent = 2,
}
