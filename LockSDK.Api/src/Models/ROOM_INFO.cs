using System.Runtime.InteropServices;

namespace LockSDK.Api.Models;

/// <summary>
/// One room downloaded to the handheld simulator (LS_DownloadRoomData).
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct ROOM_INFO
{
    public uint Building;

    public uint Floor;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
    public string RoomNo;

    public byte RoomType;

    public uint iAreaNo;

    /// <summary>Make-card flags (GetMakeCardFlagsValue).</summary>
    public byte Flags;
}
