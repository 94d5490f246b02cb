/*
 * Lists bill operations, numbered from 0 upward, plus extra names that take the same values, so
 * several spellings select one operation.
 */
namespace ObdaNo.Domain.Shared;

public enum BillOperate
{
    None = 0,
    AddRoom,
    ChangeRoom,
    ReIssue,
    IssueDuplicateCard,
    ChangeTime,
    ReturnCard,
    ViewReadOnly,
    /// <summary>
    /// RECOVERY_CARD, value 8, has no extra name.
    /// </summary>
    RECOVERY_CARD,
    // Client (ObdaNo.Shared) names of the operations above.
    NONE = None,
    ADD_ROOM = AddRoom,
    CHANGE_ROOM = ChangeRoom,
    更换房间 = ChangeRoom,
    REISSUE_CARD = ReIssue,
    补卡 = ReIssue,
    ISSUE_DUPLICATE_CARD = IssueDuplicateCard,
    补领副卡 = IssueDuplicateCard,
    CHANGE_TIME = ChangeTime,
    ChangeValidTime = ChangeTime,
    TimeChange = ChangeTime,
    续住 = ChangeTime,
    CHECK_OUT = ReturnCard,
    退房 = ReturnCard
}
