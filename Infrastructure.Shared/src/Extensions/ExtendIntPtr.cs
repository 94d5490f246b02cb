using System;
using System.Runtime.InteropServices;

namespace Infrastructure.Shared.Extensions;

public static class ExtendIntPtr
{
    /// <summary>
    /// free Unmanaged memory
    /// </summary>
    public static void Free(this IntPtr intptr)
    {
        // Only for memory from AllocHGlobal. IntPtr.Zero is ignored.
        Marshal.FreeHGlobal(intptr);
    }

    /// <summary>
    /// Unmanaged memory convert to string
    /// </summary>
    public static string ToStringAnsi(this IntPtr intptr)
    {
        // Reads up to the first NUL byte, and IntPtr.Zero gives null.
        return Marshal.PtrToStringAnsi(intptr);
    }
}
