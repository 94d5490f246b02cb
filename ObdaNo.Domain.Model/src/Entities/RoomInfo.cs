using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// 客房信息. The room status fields (StatusCode, CheckInDate...) are kept on the room itself;
/// every change of a row is logged to RoomInfoLog by database triggers.
/// </summary>
public class RoomInfo : EntityBase
{
    /// <summary>
    /// 账单房间状态 (BillRooms.Status, 同 EnumBillRoomStatus): 0 入住, 1 部分退卡仍在住, 2 退房, 3 预订
    /// </summary>
    public enum StatusEnum
    {
        /// <summary>
        /// 在住 (Status 不大于此值)
        /// </summary>
        住客 = ObdaNo.Domain.Shared.EnumBillRoomStatus.CheckedOutPartial,

        /// <summary>
        /// 预订入住 (预订单已发卡)
        /// </summary>
        测试房 = ObdaNo.Domain.Shared.EnumBillRoomStatus.Reservation
    }

    public string BuildingCode { get; set; }

    public string LayerCode { get; set; }

    public string RoomCode { get; set; }

    /// <summary>
    /// 子房号: "" or "A".."Z"
    /// </summary>
    public string SubRoomCode { get; set; }

    public string RoomName { get; set; }

    public int RoomTypeId { get; set; }

    public int? Area1 { get; set; }

    public int? Area2 { get; set; }

    public int? Area4 { get; set; }

    public decimal? RoomPrice { get; set; }

    public int? MaxCardCount { get; set; }

    public int? CurrCardCount { get; set; }

    public int? PlanMakeCardCount { get; set; }

    /// <summary>
    /// 通道模式
    /// </summary>
    public bool? IsChanelMode { get; set; }

    /// <summary>
    /// 是否通道门
    /// </summary>
    public bool? IsGate { get; set; }

    public bool? InUsed { get; set; }

    /// <summary>
    /// 房态: 0 空净, 1 在住, 2 维修, 3 空脏
    /// </summary>
    public byte? StatusCode { get; set; }

    public short? LayerSN { get; set; }

    public string LockNo { get; set; }

    public string SecondLockNo { get; set; }

    /// <summary>
    /// 1 主锁, 2 副锁
    /// </summary>
    public byte? LockType { get; set; }

    public string BuildingReplaceNo { get; set; }

    public string CheckInTypeCode { get; set; }

    public string UsersList { get; set; }

    public string BillNo { get; set; }

    public int? CalcPriceType { get; set; }

    public DateTime? CheckInDate { get; set; }

    public DateTime? CheckOutDate { get; set; }

    public DateTime? LastCheckOutDate { get; set; }

    public DateTime? StartCleanDate { get; set; }

    public DateTime? StartOpenedDate { get; set; }

    public DateTime? StartRepairDate { get; set; }

    public DateTime? PlanCheckInDate { get; set; }

    public DateTime? PlanCheckOutDate { get; set; }

    public string Remark { get; set; }

    public DateTime? LockAbortTime { get; set; }

    /// <summary>
    /// 生成安装卡
    /// </summary>
    public bool? IsMakeInstallCard { get; set; }
}
