namespace ObdaNo.Domain.Shared;

/// <summary>
/// 房态 (RoomInfo.StatusCode, RoomStatusEnum 的客户端名称)
/// </summary>
public enum RoomStatusCode
{
    Empty = RoomStatusEnum.VacantClean,
    Repaired = RoomStatusEnum.Occupy,
    Repairing = RoomStatusEnum.Maintaining,
    Cleaning = RoomStatusEnum.VacantDirty
}
