using System.Text.Json.Serialization;

namespace ObdaNo.Domain.Model.Dtos.RoomInfo;

/// <summary>
/// The short names under which the repository (RoomInfoRepository) fills the room status and the
/// client reads it; each one is the same value as the long-named property (one type serves both).
/// The JSON keeps the long names.
/// </summary>
public partial class RoomStatusDto
{
    [JsonIgnore] public string bc { get => BuildingCode; set => BuildingCode = value; }
    [JsonIgnore] public string lc { get => LayerCode; set => LayerCode = value; }
    [JsonIgnore] public string rc { get => RoomCode; set => RoomCode = value; }
    [JsonIgnore] public string sr { get => SubRoom; set => SubRoom = value; }
    [JsonIgnore] public string rn { get => RoomName; set => RoomName = value; }
    [JsonIgnore] public int ri { get => RoomTypeId; set => RoomTypeId = value; }
    [JsonIgnore] public string rt { get => RoomTypeName; set => RoomTypeName = value; }
    [JsonIgnore] public float? p { get => Price; set => Price = value; }
    [JsonIgnore] public int? a1 { get => AreaNumber; set => AreaNumber = value; }
    [JsonIgnore] public int? a4 { get => AreaOrderCode; set => AreaOrderCode = value; }
    [JsonIgnore] public string ln { get => LockNo; set => LockNo = value; }

    /// <summary>
    /// 房间备注 (a RoomRemark key): the raw status name, localized when read as RoomStatusName
    /// </summary>
    [JsonIgnore] public string r { get => _roomStatusName; set => RoomStatusName = value; }

    [JsonIgnore] public byte? sc { get => RoomStatusCode; set => RoomStatusCode = value; }
    [JsonIgnore] public int? cc { get => OccupantCount; set => OccupantCount = value; }
    [JsonIgnore] public DateTime? ci { get => CheckInTime; set => CheckInTime = value; }
    [JsonIgnore] public DateTime? co { get => PreLeaveTime; set => PreLeaveTime = value; }
    [JsonIgnore] public string ul { get => FolioWindowNo; set => FolioWindowNo = value; }
    [JsonIgnore] public string ct { get => HouseKeepGuestProfile; set => HouseKeepGuestProfile = value; }
    [JsonIgnore] public int? cp { get => HouseKeepStatus; set => HouseKeepStatus = value; }
    [JsonIgnore] public string bn { get => BillNo; set => BillNo = value; }
    [JsonIgnore] public DateTime? sl { get => BeginCleaningTime; set => BeginCleaningTime = value; }
    [JsonIgnore] public DateTime? so { get => BeginVacantTime; set => BeginVacantTime = value; }
    [JsonIgnore] public DateTime? se { get => BeginMaintainTime; set => BeginMaintainTime = value; }
    [JsonIgnore] public DateTime? pc { get => PlanArrival; set => PlanArrival = value; }
    [JsonIgnore] public string bg { get => RoomStatusColor; set => RoomStatusColor = value; }
    [JsonIgnore] public bool ic { get => IsSelected; set => IsSelected = value; }
}
