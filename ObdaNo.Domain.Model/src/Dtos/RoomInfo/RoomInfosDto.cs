using System.Text.Json.Serialization;
using Mapster;

namespace ObdaNo.Domain.Model.Dtos.RoomInfo;

/// <summary>
/// 客房列表 (compact names, filled from RoomInfo by Mapster through AdaptMember)
/// </summary>
public class RoomInfosDto
{
    public int Id { get; set; }

    [AdaptMember("BuildingCode")] public string bc { get; set; }

    [AdaptMember("LayerCode")] public string lc { get; set; }

    [AdaptMember("RoomCode")] public string rc { get; set; }

    [AdaptMember("SubRoomCode")] public string sr { get; set; }

    [AdaptMember("RoomName")] public string rn { get; set; }

    [AdaptMember("LockNo")] public string ln { get; set; }

    [AdaptMember("Remark")] public string r { get; set; }

    [AdaptMember("RoomTypeId")] public int ri { get; set; }

    [AdaptMember("RoomPrice")] public float? rp { get; set; }

    [AdaptMember("Area1")] public int? a1 { get; set; }

    [AdaptMember("Area4")] public int? a4 { get; set; }

    [AdaptMember("LockType")] public byte? lt { get; set; }

    [AdaptMember("IsChanelMode")] public bool? ic { get; set; }

    [AdaptMember("IsGate")] public bool? ig { get; set; }

    [AdaptMember("MaxCardCount")] public int? mc { get; set; }

    [AdaptMember("CurrCardCount")] public int? cc { get; set; }

    [AdaptMember("StatusCode")] public byte? sc { get; set; }

    [AdaptMember("PlanCheckInDate")] public DateTime? pc { get; set; }

    [AdaptMember("IsMakeInstallCard")] public bool? mi { get; set; }

    /// <summary>
    /// 选中 (client only)
    /// </summary>
    [JsonIgnore]
    public bool ck { get; set; }
}
