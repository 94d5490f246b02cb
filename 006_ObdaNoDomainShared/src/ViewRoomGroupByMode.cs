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
    Building
}
