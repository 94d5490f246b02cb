/*
 * Holds one room's state for a room-status view, notifies bound views of changes through
 * CommunityToolkit.Mvvm's ObservableObject, and derives display text, icon names and a foreground
 * colour from the status code and its times. RoomToolTip, IconList and RoomOtherInfo build their
 * value on first read and keep it. The matching Refresh methods clear that kept value and raise
 * PropertyChanged, so the next read rebuilds it; callers must call them after changing the
 * properties these read. RoomStatusPagerDto carries a page of these rooms with a
 * RoomStatusSummaryDto of counts, and UpdateRoomStatusToCheckOutDto names a room and bill for a
 * check-out change.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Serialization;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Domain.Model.Dtos.RoomInfo;

/// <summary>
/// 客房状态视图 Dto
/// </summary>
public partial class RoomStatusDto : ObservableObject
{
    /// <summary>
    /// 选中状态
    /// </summary>
    [property: JsonIgnore]
    [ObservableProperty]
    private bool isSelected;

    /// <summary>
    /// 客房ID
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// 楼栋
    /// </summary>
    public string BuildingCode { get; set; }

    /// <summary>
    /// 楼层
    /// </summary>
    public string LayerCode { get; set; }

    /// <summary>
    /// 房间号
    /// </summary>
    public string RoomCode { get; set; }

    /// <summary>
    /// 房号
    /// </summary>
    [ObservableProperty]
    private string roomName;

    /// <summary>
    /// 子房号
    /// </summary>
    public string SubRoom { get; set; }

    public int RoomTypeId { get; set; }

    /// <summary>
    /// 客房类型
    /// </summary>
    [ObservableProperty]
    private string roomTypeName;

    /// <summary>
    /// Price and the other members marked WhenWritingNull are left out of JSON output when null, so
    /// a room without a price carries no Price key at all.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public float? Price { get; set; }

    /// <summary>
    /// 门锁号
    /// </summary>
    public string LockNo { get; set; }

    /// <summary>
    /// 区域号
    /// </summary>
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [ObservableProperty]
    private int? areaNumber;

    /// <summary>
    /// 按楼显示顺序号
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? AreaOrderCode { get; set; }

    /// <summary>
    /// 客房状态名称
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string RoomStatusName
    {
        // The stored status text is used as a key into Furion.Localization.L.Text and the Value
        // found there is returned; null or empty text is returned as it is, so no lookup runs on
        // an empty key.
        get => string.IsNullOrEmpty(_roomStatusName) ? _roomStatusName : Furion.Localization.L.Text[_roomStatusName].Value;
        // SetProperty raises PropertyChanged for RoomStatusName only when the value changes;
        // RoomToolTip and RoomOtherInfo read this name but keep their built text until their
        // Refresh methods run.
        set => SetProperty(ref _roomStatusName, value);
    }

    private string _roomStatusName;

    /// <summary>
    /// 客房状态
    /// </summary>
    [ObservableProperty]
    private byte? roomStatusCode;

    /// <summary>
    /// 客人数量
    /// </summary>
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [ObservableProperty]
    private int? occupantCount;

    /// <summary>
    /// 入住时间
    /// </summary>
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [ObservableProperty]
    private DateTime? checkInTime;

    /// <summary>
    /// 预离时间
    /// </summary>
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [ObservableProperty]
    private DateTime? preLeaveTime;

    /// <summary>
    /// 入住状态
    /// 0-空房
    /// 1-今离
    /// 2-明离
    /// 99-正常
    /// </summary>
    [JsonIgnore]
    public int CheckOutStatus
    {
        // Recomputed on every read because it compares PreLeaveTime with DateTime.Now, yet it
        // raises no change event itself, so Foreground and IconList, which depend on it, update in
        // a view only after their Refresh calls.
        get
        {
            // Only status code 1 gets a check-out stage; every other code, null included, falls
            // through to 99.
            if (RoomStatusCode == 1)
            {
                if (!PreLeaveTime.HasValue) return 0; //空房
                // A pre-leave time already in the past also counts as 0, and this is tested before
                // the date comparisons.
                if (PreLeaveTime < DateTime.Now)
                    return 0; //时间小于当前时间也变成空房
                if (PreLeaveTime.Value.Date == DateTime.Now.Date)
                    return 1; //今离
                // Example with now at 10:00 on day D: PreLeaveTime D 09:00 gives 0, D 18:00 gives
                // 1, D+1 at any hour gives 2, D+3 gives 99.
                if (PreLeaveTime.Value.Date == DateTime.Now.Date.AddDays(1))
                    return 2; //即将离开
            }

            // Reached for code 1 with a pre-leave date two or more days ahead, and for all other
            // codes.
            return 99;
        }
    }

    /// <summary>
    /// 住客账户类型
    /// </summary>
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [ObservableProperty]
    private string folioWindowNo;

    /// <summary>
    /// 房间其他状态
    /// 0-正常
    /// 1-请勿打扰
    /// 2-已开夜床
    /// 99-其他
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? HouseKeepStatus { get; set; }

    /// <summary>
    /// 住客性质
    /// Individual_Guest 单人
    /// Group_Guest 团队
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string HouseKeepGuestProfile { get; set; }

    /// <summary>
    /// 客账单号
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string BillNo { get; set; }

    /// <summary>
    /// 开始维修时间
    /// </summary>
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [ObservableProperty]
    private DateTime? beginMaintainTime;

    /// <summary>
    /// 开始打扫时间
    /// </summary>
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [ObservableProperty]
    private DateTime? beginCleaningTime;

    /// <summary>
    /// 开始空房时间
    /// </summary>
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [ObservableProperty]
    private DateTime? beginVacantTime;

    /// <summary>
    /// 是否是预订房
    /// </summary>
    [JsonIgnore]
    public bool IsPlan => PlanArrival.HasValue;

    /// <summary>
    /// 预抵达时间
    /// </summary>
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [ObservableProperty]
    private DateTime? planArrival;

    /// <summary>
    /// 背景色
    /// </summary>
    [ObservableProperty]
    private string roomStatusColor;

    /// <summary>
    /// 前景色
    /// </summary>
    [JsonIgnore]
    public string Foreground => CheckOutStatus == 0 ? "Yellow" : "White";

    /// <summary>
    /// 刷新前景色
    /// </summary>
    public void RefreshForeground() => OnPropertyChanged("Foreground");

    /// <summary>
    /// Clears the kept tooltip and raises PropertyChanged so a bound view reads RoomToolTip again
    /// and rebuilds it from the current values.
    /// </summary>
    public void RefreshRoomToolTip()
    {
        _roomToolTip = null;
        OnPropertyChanged("RoomToolTip");
    }

    /// <summary>
    /// Null means not yet built; any built text, an empty string included, is kept and returned
    /// until RefreshRoomToolTip.
    /// </summary>
    [JsonIgnore] private string _roomToolTip;

    /// <summary>
    /// 房间提示信息
    /// </summary>
    [JsonIgnore]
    public string RoomToolTip
    {
        get
        {
            if (_roomToolTip != null)
                return _roomToolTip;

            // Each label is looked up in Furion.Localization.L.Text by its Chinese key, and each
            // line has the form label, " : ", value.
            var L = Furion.Localization.L.Text;
            var tooltip = new StringBuilder();
            tooltip.Append(L["房号"] + " : " + RoomName + Environment.NewLine);
            tooltip.Append(L["门锁号"] + " : " + LockNo + Environment.NewLine);
            // A lifted comparison: a null AreaNumber compares false, so rooms with no area or with
            // area 0 get no area line.
            if (AreaNumber > 0)
                tooltip.Append(L["区域号"] + " : " + AreaNumber + Environment.NewLine);

            tooltip.Append(L["客房类型"] + " : " + RoomTypeName + Environment.NewLine);

            // Codes 0 to 3 add status-specific lines; null or any other code adds nothing here.
            switch (RoomStatusCode)
            {
                case 0:
                    if (BeginVacantTime.HasValue)
                        tooltip.Append(L["开始空房时间"] + " : " + BeginVacantTime + Environment.NewLine);
                    var statusName = RoomStatusName;
                    if (!string.IsNullOrEmpty(statusName))
                        tooltip.Append(statusName + Environment.NewLine);
                    break;
                case 1:
                    // Occupied rooms always get these three lines, even when a value is null,
                    // which leaves the text after the colon empty.
                    tooltip.Append(L["入住人数"] + " : " + OccupantCount + Environment.NewLine);
                    tooltip.Append(L["入住时间"] + " : " + CheckInTime + Environment.NewLine);
                    tooltip.Append(L["预离时间"] + " : " + PreLeaveTime + Environment.NewLine);

                    break;
                case 2:
                    if (BeginMaintainTime.HasValue)
                        tooltip.Append(L["开始维修时间"] + " : " + BeginMaintainTime + Environment.NewLine);

                    break;
                case 3:
                {
                    if (BeginCleaningTime.HasValue)
                        tooltip.Append(L["开始打扫时间"] + " : " + BeginCleaningTime + Environment.NewLine);
                    break;
                }
            }

            // IsPlan is true whenever PlanArrival has a value, so a booked arrival is shown
            // whatever the status code.
            if (IsPlan)
                tooltip.Append(L["预订入住时间"] + " : " + PlanArrival + Environment.NewLine);

            // TrimEnd strips the trailing carriage-return and line-feed characters left by the
            // last Append, so the tooltip ends on text.
            _roomToolTip = tooltip.ToString().TrimEnd(Environment.NewLine.ToCharArray());
            return _roomToolTip;
        }
    }

    /// <summary>
    /// Needed after changes to status, guest profile, housekeeping status or PlanArrival, and when
    /// the day moves on, since CheckOutStatus depends on DateTime.Now.
    /// </summary>
    public void RefreshIconList()
    {
        _iconList = null;
        OnPropertyChanged("IconList");
    }

    /// <summary>
    /// Nothing is built for a room that is neither occupied nor planned; null is returned and not
    /// kept, so that case is rebuilt on each read.
    /// </summary>
    [JsonIgnore] private List<string> _iconList;

    /// <summary>
    /// 房态图标集合
    /// </summary>
    [JsonIgnore]
    public List<string> IconList
    {
        get
        {
            if (_iconList != null)
                return _iconList;

            // Icons for occupied rooms are added in a fixed order: guest profile, then
            // housekeeping status, then check-out stage.
            if (RoomStatusCode == 1)
            {
                _iconList ??= new List<string>();

                switch (HouseKeepGuestProfile)
                {
                    case "Individual_Guest":
                        _iconList.Add("Account");
                        break;
                    case "Group_Guest":
                        _iconList.Add("AccountMultiple");
                        break;
                    // Any profile other than the two named values, null included, gets AccountAdd.
                    default:
                        _iconList.Add("AccountAdd");
                        break;
                }

                // Housekeeping statuses 0, 99 and null add no icon.
                switch (HouseKeepStatus)
                {
                    case 1:
                        _iconList.Add("ClockTimeNineOutline");
                        break;
                    case 2:
                        _iconList.Add("Brightness4");
                        break;
                }

                // Stages 0 and 99 add no icon. Example: an individual guest with HouseKeepStatus
                // 1, leaving today, with PlanArrival set gives Account, ClockTimeNineOutline,
                // ClipboardArrowRightOutline, UserCheck.
                switch (CheckOutStatus)
                {
                    case 1:
                        _iconList.Add("ClipboardArrowRightOutline");
                        break;
                    case 2:
                        _iconList.Add("CalendarArrowRight");
                        break;
                }
            }

            // Appended after any occupied-room icons, or placed alone in a new list for rooms of
            // other statuses.
            if (IsPlan)
            {
                _iconList ??= new List<string>();
                _iconList.Add("UserCheck");
            }

            return _iconList;
        }
    }

    /// <summary>
    /// Call after the status code, status name, folio window or start times change, so the next
    /// read rebuilds the text.
    /// </summary>
    public void RefreshRoomOtherInfo()
    {
        _roomOtherInfo = null;
        OnPropertyChanged("RoomOtherInfo");
    }

    /// <summary>
    /// A null result is not kept, so while RoomStatusName is null the text is rebuilt on each read.
    /// </summary>
    [JsonIgnore] private string _roomOtherInfo;

    /// <summary>
    /// 房间其他信息
    /// </summary>
    [JsonIgnore]
    public string RoomOtherInfo
    {
        get
        {
            if (_roomOtherInfo != null)
                return _roomOtherInfo;

            string info;
            switch (RoomStatusCode)
            {
                case 0:
                    info = RoomStatusName;
                    break;
                case 1:
                    // An occupied room shows FolioWindowNo when it has one and falls back to
                    // RoomStatusName when that is null or empty.
                    info = FolioWindowNo.IsNotNullOrEmpty() ? FolioWindowNo : RoomStatusName;
                    break;
                case 2:
                    // Date on one line and time on the next, in the current culture's short
                    // formats; a null BeginMaintainTime leaves just the newline, which is still
                    // kept as a non-null result.
                    info = BeginMaintainTime?.ToString("d") + Environment.NewLine + BeginMaintainTime?.ToString("t");
                    break;
                case 3:
                    info = BeginCleaningTime?.ToString("d") + Environment.NewLine + BeginCleaningTime?.ToString("t");
                    break;
                // Null and any code above 3 show the status name, as code 0 does.
                default:
                    info = RoomStatusName;
                    break;
            }

            _roomOtherInfo = info;
            return _roomOtherInfo;
        }
    }
}

/// <summary>
/// 客房状态视图分页
/// </summary>
public class RoomStatusPagerDto
{
    /// <summary>
    /// Builds the nested form, a summary plus one page of rooms; the flat List and All* members
    /// keep their default values.
    /// </summary>
    public RoomStatusPagerDto(RoomStatusSummaryDto summary,
        PagerDto<RoomStatusDto> pager)
    {
        Summary = summary;
        Pager = pager;
    }

    public RoomStatusSummaryDto Summary { get; set; }
    public PagerDto<RoomStatusDto> Pager { get; set; }

    /// <summary>
    /// The flat form the repository (GetRoomStatusDataPager) fills.
    /// </summary>
    public RoomStatusPagerDto()
    {
    }

    /// <summary>
    /// The flat form's members are separate from Pager and Summary; nothing here copies values
    /// between the two forms.
    /// </summary>
    public List<RoomStatusDto> List { get; set; }
    public int AllPageIndex { get; set; }
    public int AllPageSize { get; set; }
    public int AllTotalRecords { get; set; }
    public int AllTotalPages { get; set; }
}

public class RoomStatusSummaryDto
{
    /// <summary>
    /// The only total written to JSON; TotalCount reads and writes this same value and is skipped
    /// by the serializer, so setting either one changes both.
    /// </summary>
    public int AllStatusCount { get; set; }

    /// <summary>
    /// The total under the name the repository sets.
    /// </summary>
    [JsonIgnore]
    public int TotalCount { get => AllStatusCount; set => AllStatusCount = value; }

    public int VacantCleanCount { get; set; }

    public int OccupyCount { get; set; }

    public int MaintainingCount { get; set; }

    public int VacantDirtyCount { get; set; }
}

/// <summary>
/// 客房状态
/// </summary>
public class UpdateRoomStatusToCheckOutDto
{
    /// <summary>
    /// 客账单号
    /// </summary>
    public string BillNo { get; set; }

    /// <summary>
    /// 预结标记
    /// True 预结, false 正式结账
    /// </summary>
    public bool? IsPlanOrder { get; set; }

    /// <summary>
    /// 楼栋代码
    /// </summary>
    public string BuildingCode { get; set; }

    /// <summary>
    /// 楼层代码
    /// </summary>
    public string LayerCode { get; set; }

    /// <summary>
    /// 房间号
    /// </summary>
    public string RoomCode { get; set; }

    /// <summary>
    /// 子房号
    /// </summary>
    public string SubRoomCode { get; set; }
}
