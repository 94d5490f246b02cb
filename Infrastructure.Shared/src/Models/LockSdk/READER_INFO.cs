using System.Runtime.InteropServices;

namespace Infrastructure.Shared.Models;

/// <summary>
/// 发卡器信息 (LSN_OpenPort / LSN_OpenPortV2 / LSN_GetReaderInfo / TPN_Configuration 填写)
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct READER_INFO
{
    /// <summary>
    /// 发卡器序列号 (8 字节)
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    public byte[] readerSn;

    /// <summary>
    /// 应用固件版本
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string appFwVersion;
}
