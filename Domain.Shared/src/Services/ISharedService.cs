namespace Domain.Shared.Services;

/// <summary>
/// 服务端与客户端共用的房号/锁号规则
/// </summary>
public interface ISharedService
{
    /// <summary>
    /// 锁号 = 楼栋号(3位).楼层号(3位).房号(5位)[.子房号],例如 001.002.00003 或 001.002.00003.A
    /// </summary>
    string GenLockNo(string buildingCode, string layerCode, string roomCode, string subRoomCode);

    /// <summary>
    /// 房号中的数字部分,最多保留末尾 len 位
    /// </summary>
    string GetRoomCodeByRoomName(string roomName, int len = 5);

    /// <summary>
    /// 去掉锁号各段的前导0,例如 001.000.00012 得到 1..12
    /// </summary>
    string EreaseLockNoZero(string lockNo);
}
