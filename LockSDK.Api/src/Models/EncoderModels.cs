using System.Runtime.InteropServices;

namespace LockSDK.Api.Models;

// Structs of the encoder/factory calls that only LockSDK.Service wraps (no caller reads their fields).

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct READER_FACTORY_INFO_GROUP
{
    public byte factoryCnt;

    public byte curFactoryIndex;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string factoryName;
}

[StructLayout(LayoutKind.Sequential)]
public struct GET_SHIP_REQUEST
{
    public uint utcTime;

    public byte operateType;

    public byte operatePara;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct GET_FACTORY_CARD_REQUEST
{
    public uint utcTime;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string factoryName;
}

[StructLayout(LayoutKind.Sequential)]
public struct ENCRYPT_CNT_SETTING_CODE
{
    public uint allowedCnt;

    public uint utcTime;
}

[StructLayout(LayoutKind.Sequential)]
public struct ENCODER_INFO
{
    public uint allowedCnt;

    public uint curCnt;
}

[StructLayout(LayoutKind.Sequential)]
public struct CARD_INIT_DAT
{
    public int sectorNo;
}

[StructLayout(LayoutKind.Sequential)]
public struct CARD_INIT_RESULT
{
    public int sectorNo;
}

[StructLayout(LayoutKind.Sequential)]
public struct CARD_RECOVERY_DAT
{
    public int sectorNo;
}

[StructLayout(LayoutKind.Sequential)]
public struct CARD_RECOVERY_RESULT
{
    public int sectorNo;
}

/// <summary>
/// Encryption found on a card (LSN_CardEncryptCheck).
/// </summary>
public enum CARD_ENCRYPT_TYPE
{
    NONE = 0,
    OLD = 1,
    NEW = 2,
}

/// <summary>
/// Card family reported by LS_ReadRomEx1 (CARD_BASE_INFO.cardSeries).
/// </summary>
public enum CardSeries
{
    MF1 = 0,
    ULTALIGHT = 16,
    ULTALIGHTX = 17,
    SINGLEDOOR = 18,
}

/// <summary>
/// One door-open record read from a data card.
/// </summary>
public class OpenDoorRecord
{
    public int Building { get; set; }

    public string LockNo { get; set; }

    public int OpenKind { get; set; }

    public DateTime OpenTime { get; set; }

    public string CardSn { get; set; }
}

/// <summary>
/// Client password and card serial read from an old-scheme authorization card.
/// </summary>
public class ReadAuthorizationCardResponseModel
{
    public string ClientPas { get; set; }

    public string CardNo { get; set; }
}
