namespace Infrastructure.Shared.Models;

/// <summary>
/// 门锁类型 (LS_SelectDoorLockType)
/// </summary>
public enum LockType
{
    RF900G = 5,
    RF900GW_G = 6,
}
