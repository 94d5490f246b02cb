using System.Runtime.InteropServices;

namespace Infrastructure.Shared.Models;

/// <summary>
/// 卡片基本信息 (LS_ReadRomEx1 填写)
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct CARD_BASE_INFO
{
    /// <summary>
    /// 卡片系列 (见 CardSeries)
    /// </summary>
    public int cardSeries;
}
