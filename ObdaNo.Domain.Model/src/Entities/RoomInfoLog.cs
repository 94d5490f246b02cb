using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// Change log of RoomInfo, written by the RoomInfo triggers (Action C/U/D) and read by
/// RoomInfoHostedService.
/// </summary>
public class RoomInfoLog : EntityBase
{
    public int RoomInfoId { get; set; }

    /// <summary>
    /// 操作: C/U/D
    /// </summary>
    public string Action { get; set; }

    /// <summary>
    /// 是否处理
    /// </summary>
    public bool IsProcess { get; set; }
}
