namespace ObdaNo.Domain.Shared;

/// <summary>
/// 单据状态 (BillInfo.BillState)
/// </summary>
public enum BillState
{
    已入住 = EnumBillRoomStatus.CheckedIn,
    预登记 = EnumBillRoomStatus.Reservation
}
