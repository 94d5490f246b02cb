/*
 * Room status search criteria: search text, a selected room and status, room fields, a remark and
 * six checkbox flags. It has no QueryModel base.
 */
namespace ObdaNo.Domain.Model.QueryModels.RoomInfo;

public class RoomStatusQueryModel
{
    public string SearchText { get; set; }

    /// <summary>
    /// Starts true, while LikeSearchRoomName starts false, so the two defaults differ.
    /// </summary>
    public bool LikeSearch { get; set; } = true;

    public int RoomInfoId { get; set; }

    public int? CurrentSelectedRoomStatusCode { get; set; }

    // The filters the repository (GetRoomStatusDataPager) reads, as in GetRoomStatusDto.
    public int? RoomTypeId { get; set; }

    public string BuildingCode { get; set; }

    public string LayerCode { get; set; }

    public int? RoomStatusCode { get; set; }

    public string RoomName { get; set; }

    public bool LikeSearchRoomName { get; set; }

    public string Remark { get; set; }

    /// <summary>
    /// Each checkbox flag is a plain bool and starts false until set.
    /// </summary>
    public bool IndividualGuestRoomIsChecked { get; set; }

    public bool GroupGuestRoomIsChecked { get; set; }

    public bool HourRoomIsChecked { get; set; }

    public bool MidnightRoomIsChecked { get; set; }

    public bool OutTodayRoomIsChecked { get; set; }

    public bool OutTomorrowRoomIsChecked { get; set; }
}
