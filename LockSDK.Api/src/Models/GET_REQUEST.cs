using System.Runtime.InteropServices;

namespace LockSDK.Api.Models;

/// <summary>
/// Input of the registration request code (LSN_GetRequestCode).
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct GET_REQUEST
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public byte[] hotelName;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] hotelSwVer;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] contactName;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] phoneNo;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] remarks;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
    public string computerName;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    public byte[] diskSn;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
    public string hotelSwAdminPassword;

    public uint utcTime;

    public byte operateType;

    public byte operatePara;
}
