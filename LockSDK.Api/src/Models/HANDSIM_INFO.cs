using System.Runtime.InteropServices;

namespace LockSDK.Api.Models;

/// <summary>
/// Handheld simulator settings (LS_HandsimConfig).
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct HANDSIM_INFO
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
    public string opeatorPassword;

    /// <summary>0x0100 enables card making on the handheld.</summary>
    public int iPara1;
}
