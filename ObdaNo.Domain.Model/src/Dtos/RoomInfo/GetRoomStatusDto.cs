namespace ObdaNo.Domain.Model.Dtos.RoomInfo;

/// <summary>
/// 房态图查询条件
/// </summary>
public class GetRoomStatusDto
{
    public int? RoomTypeId { get; set; }

    public int? RoomInfoId { get; set; }

    public string BuildingCode { get; set; }

    public string LayerCode { get; set; }

    public string RoomName { get; set; }

    public bool LikeSearchRoomName { get; set; }

    public string Remark { get; set; }

    public bool IndividualGuestRoomIsChecked { get; set; }

    public bool GroupGuestRoomIsChecked { get; set; }

    public bool HourRoomIsChecked { get; set; }

    public bool MidnightRoomIsChecked { get; set; }

    public bool OutTodayRoomIsChecked { get; set; }

    public bool OutTomorrowRoomIsChecked { get; set; }
}
