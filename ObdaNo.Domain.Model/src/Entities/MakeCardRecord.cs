using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// 制卡记录. AutoCode is set equal to Id after the insert; CardState.LastMakeCardAutoCode points at it.
/// </summary>
public class MakeCardRecord : EntityBase
{
    public int AutoCode { get; set; }

    public string CardCode { get; set; }

    public byte? CardTypeCode { get; set; }

    public string CardType { get; set; }

    public string KeyType { get; set; }

    public string CheckInTypeCode { get; set; }

    public string UserID { get; set; }

    public string UserName { get; set; }

    public string IDType { get; set; }

    public string IDCode { get; set; }

    public DateTime? CheckInDate { get; set; }

    public DateTime? CheckOutDate { get; set; }

    public int? IntoRoomSumDay { get; set; }

    public string BuildingCode { get; set; }

    public string Building { get; set; }

    public string LayerList { get; set; }

    public string RoomCode { get; set; }

    public string SubRoomCode { get; set; }

    public string RoomName { get; set; }

    public string RoomType { get; set; }

    public int? LockType { get; set; }

    public string LockNoList { get; set; }

    public DateTime? MakeCardDate { get; set; }

    public DateTime? ReturnCardDate { get; set; }

    public DateTime? DisableDate { get; set; }

    public DateTime? LostOrderDate { get; set; }

    public string LostCardCode { get; set; }

    public DateTime? LostCardDate { get; set; }

    public byte? ReplaceNo { get; set; }

    public string AreaList { get; set; }

    public string ExtFloorList { get; set; }

    public string ExtRooms { get; set; }

    public bool? CanOpenDBLock { get; set; }

    public bool? ChanelMode { get; set; }

    public string TimeSection1 { get; set; }

    public string TimeSection2 { get; set; }

    public string TimeSection3 { get; set; }

    public string BillNo { get; set; }

    public bool? IsPlanOrder { get; set; }

    public bool? HasConsumeOrders { get; set; }

    public int? IDDate { get; set; }

    public byte? KeyCoder { get; set; }

    public string Operator { get; set; }

    public string Remark { get; set; }
}
