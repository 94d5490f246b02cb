namespace ObdaNo.Domain.Shared;

/// <summary>
///     下发宾客卡的调用方式
/// </summary>
public enum IssueGuestCardMode
{
    /// <summary>
    ///     新建账单发卡
    /// </summary>
    NewCard = 0,

    /// <summary>
    ///     延续账单办续费
    /// </summary>
    ChangeValidTime = 1,

    /// <summary>
    ///     换房
    /// </summary>
    ChangeRoom = 2,

    /// <summary>
    ///     补发
    /// </summary>
    ReIssue = 3,

    // The names the server (ObdaNo.Application) and the client (ObdaNo.Shared) use, paired with the act above: the client
    // sends its value as a number, so the same act is one value on both sides. In the server's
    // IssueGuestCard, IssueGuestCardReNew makes a new card and IssueGuestCardNew extends the stay.
    Bill = NewCard,
    IssueGuestCardReNew = NewCard,
    IssueGuestCard = NewCard,
    MakeCard = NewCard,
    Normal = NewCard,
    IssueGuestCardNew = ChangeValidTime,
    SwitchGuestCard = ChangeValidTime,
    CHANGE_TIME = ChangeValidTime,
    IssueGuestCardChangeRoom = ChangeRoom,
    NoIssueGuestCardChangeRoom = ChangeRoom,
    TransferGuestCard = ChangeRoom,
    CHANGE_ROOM = ChangeRoom,
    ReissueGuestCard = ReIssue,
    REISSUE_CARD = ReIssue
}
