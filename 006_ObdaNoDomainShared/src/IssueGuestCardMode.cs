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
    ReIssue = 3
}
