namespace ObdaNo.Domain.Shared;

public enum BillOperate
{
    /// <summary>
    /// Zero means no operation; later members count up from 1 in order.
    /// </summary>
    None = 0,
    AddRoom,
    ChangeRoom,
    ReIssue,
    IssueDuplicateCard,
    ChangeTime,
    ReturnCard,
    ViewReadOnly
}
