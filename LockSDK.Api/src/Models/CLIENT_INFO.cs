using System.Runtime.InteropServices;

namespace LockSDK.Api.Models;

/// <summary>
/// Client (authorization) data kept in the encoder and on an authorization card: LSN_ReadSystemPasEx,
/// LSN_MakeClientCard, LSN_GetClientInfo and LSN_SetClientInfo share this layout.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct CLIENT_INFO
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
    public string ClientCode;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
    public string CardNo;

    public byte M1Sector;

    /// <summary>1 = new register mode.</summary>
    public byte RegisterMode;

    /// <summary>1 = new encrypt mode.</summary>
    public byte EncryptMode;

    /// <summary>1 = Ultralight cards enabled.</summary>
    public byte EnableULA;

    /// <summary>0 = MF1 cards supported.</summary>
    public byte EnableM1;

    /// <summary>Authorization card flags (saved as System/AuthCardFlags).</summary>
    public byte flag;
}
