namespace Domain.Shared.Enums;

/// <summary>
/// 房间门锁类型
/// </summary>
public enum RoomInfoLockType
{
    CardLock = 1,
    BleLock = 2,
}
