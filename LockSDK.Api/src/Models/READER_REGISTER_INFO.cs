using System.Runtime.InteropServices;

namespace LockSDK.Api.Models;

/// <summary>
/// Registration state of the encoder (LSN_CheckRegister).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct READER_REGISTER_INFO
{
    /// <summary>Days of registration left; 0 or less means not registered.</summary>
    public int remainingDays;
}
