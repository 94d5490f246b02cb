namespace ObdaNo.Domain.Shared;

/// <summary>
///     PMS订单状态 (NeedForIssueCard.MissionStatus)
/// </summary>
public enum PMSOrderStatusEnum
{
    Pending = 0,
    Checked = 1,
    In_Receipt = 2,
    Received_Order = 3,
    Cancel_By_User = 4,
    Confirmed = 5,
    Checked_Out = 6,
    Guest_Check_Out = 7
}
