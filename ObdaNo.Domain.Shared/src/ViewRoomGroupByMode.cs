namespace ObdaNo.Domain.Shared;

/// <summary>
///     设备显示模式设置
/// </summary>
public enum ViewRoomGroupByMode
{
    /// <summary>
    /// Implicit values 0 and 1; keep the order if the values are persisted.
    /// </summary>
    BuildingLayer,
    Building,
    // Client names: both group the rooms by building and floor.
    房间位置 = BuildingLayer,
    按楼栋_按楼层分组 = BuildingLayer
}
