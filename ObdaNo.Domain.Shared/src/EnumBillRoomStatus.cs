namespace ObdaNo.Domain.Shared;

/// <summary>
///     住宿登记状态 (BillRooms.Status): 0 入住, 1 部份退房, 2 已退房, 3 预约
/// </summary>
public enum EnumBillRoomStatus
{
    CheckedIn = 0,
    CheckedOutPartial = 1,
    CheckedOut = 2,
    Reservation = 3,
    Lost = 4
}
