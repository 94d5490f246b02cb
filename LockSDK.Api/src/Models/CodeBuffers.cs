using System.Runtime.InteropServices;
using LockSDK.Api.Consts;

namespace LockSDK.Api.Models;

// Request/setting code buffers. The parameterless constructors allocate buf/dat, because LockSDK.Service creates
// them with new X() and hands the array straight to native code.

/// <summary>
/// Request code (REQUEST_CODE_LEN bytes).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct REQUEST_CODE_T
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = DefinesNConst.REQUEST_CODE_LEN)]
    public byte[] buf;

    public REQUEST_CODE_T() => buf = new byte[DefinesNConst.REQUEST_CODE_LEN];
}

/// <summary>
/// Ship-setting request code (LSN_GetShipSettingRequestCode).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct SHIP_SETTING_REQUEST_CODE_T
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = DefinesNConst.REQUEST_CODE_LEN)]
    public byte[] buf;

    public SHIP_SETTING_REQUEST_CODE_T() => buf = new byte[DefinesNConst.REQUEST_CODE_LEN];
}

/// <summary>
/// Factory-card request code (LSN_GetFactoryCardRequestCode).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct MAKE_FACTORY_CARD_REQUEST_CODE_T
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = DefinesNConst.REQUEST_CODE_LEN)]
    public byte[] buf;

    public MAKE_FACTORY_CARD_REQUEST_CODE_T() => buf = new byte[DefinesNConst.REQUEST_CODE_LEN];
}

/// <summary>
/// Register code written with an authorization card (SETTING_CODE_LEN bytes).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct REGISTER_CODE_T
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = DefinesNConst.SETTING_CODE_LEN)]
    public byte[] dat;

    public REGISTER_CODE_T(byte[] code)
    {
        dat = new byte[DefinesNConst.SETTING_CODE_LEN];
        Array.Copy(code, dat, Math.Min(code.Length, dat.Length));
    }
}

/// <summary>
/// Setting code saved in the encoder (LSN_SaveSettingCode).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct COMMON_SETTING_CODE_T
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = DefinesNConst.SETTING_CODE_LEN)]
    public byte[] dat;

    public COMMON_SETTING_CODE_T(byte[] code)
    {
        dat = new byte[DefinesNConst.SETTING_CODE_LEN];
        Array.Copy(code, dat, Math.Min(code.Length, dat.Length));
    }
}

/// <summary>
/// Encrypted allowed-count setting code (LSN_EncoderGetAllowedCntSettingCode).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct ENCRYPT_CNT_SETTING_CODE_T
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = DefinesNConst.SETTING_CODE_LEN)]
    public byte[] dat;

    public ENCRYPT_CNT_SETTING_CODE_T() => dat = new byte[DefinesNConst.SETTING_CODE_LEN];
}
