using System.Runtime.InteropServices;

namespace LockSDK.Api.Models;

/// <summary>
/// Lock state read back from a data card (LS_ReadDataCard).
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct LOCK_INFO
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
    public string Building;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
    public string Floor;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
    public string RoomNo;

    public int iSysPara;

    /// <summary>SYS_PARA_SETTING as hex text.</summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
    public string cSysPara;

    public int LockSetting;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    public byte[] sysFlags;

    public int iForbidCardType;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
    public string cForbidDateTime;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string cAreaList;

    /// <summary>"a.b.c"</summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
    public string cReplaceNoList;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string cSummerTimeStart;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string cSummerTimeEnd;

    public int lockInfoVersion;

    public int batteryLevel;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
    public string StopTime;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
    public string StartTime1;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
    public string EndTime1;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
    public string StartTime2;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
    public string EndTime2;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
    public string StartTime3;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
    public string EndTime3;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
    public string RoomMask;

    public int LowBatCnt;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
    public string LockTime;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
    public string HardwareVersion;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
    public string FirmwareVersion;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
    public string DateCode;
}
