namespace Domain.Shared.Enums;

/// <summary>
/// 房态
/// </summary>
public enum RoomInfoStatus
{
    /// <summary>
    /// 空房可清洁
    /// </summary>
    VacantClean = 0,

    /// <summary>
    /// 在住
    /// </summary>
    Occupy = 1,

    /// <summary>
    /// 维修
    /// </summary>
    Maintaining = 2,

    /// <summary>
    /// 空脏
    /// </summary>
    VacantDirty = 3,
}
