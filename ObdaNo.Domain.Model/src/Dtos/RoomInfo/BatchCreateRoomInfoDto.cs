namespace ObdaNo.Domain.Model.Dtos.RoomInfo;

/// <summary>
/// 批量新增客房: RoomInfo is the template, room numbers RoomNoStart..RoomNoEnd, skipping the
/// numbers that contain a filter digit.
/// </summary>
public class BatchCreateRoomInfoDto
{
    public Entities.RoomInfo RoomInfo { get; set; }

    public int RoomNoStart { get; set; }

    public int RoomNoEnd { get; set; }

    public int? RoomNoFilter1 { get; set; }

    public int? RoomNoFilter2 { get; set; }

    public int? RoomNoFilter3 { get; set; }
}
