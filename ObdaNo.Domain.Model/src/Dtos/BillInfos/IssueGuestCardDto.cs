/*
 * Bundles what a card-issuing call needs: the bill entity, the room row, the current card info and
 * any consume services to include. The three reference properties start as null! and must be set
 * before use. The consume list starts empty, and the mode defaults to Bill.
 */
using ObdaNo.Domain.Model.Dtos.CardStates;
using ObdaNo.Domain.Model.Dtos.ConsumeServices;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;

namespace ObdaNo.Domain.Model.Dtos.BillInfos;

/// <summary>
/// 发卡模型
/// </summary>
public class IssueGuestCardDto
{
    /// <summary>
    /// 发卡方式
    /// </summary>
    public IssueGuestCardMode IssueGuestCardMode { get; set; } = IssueGuestCardMode.Bill;

    public BillInfo BillInfo { get; set; } = null!;

    public BillRoomDto BillRoom { get; set; } = null!;

    public bool IncludeConsumeOrderIsChecked { get; set; }

    public CardInfoDto CurrentCardInfo { get; set; } = null!;
    /// <summary>
    /// 不记录发卡 false-正常发卡 true-直接退房
    /// </summary>
    public bool CheckOutWithoutCard { get; set; } = false;

    /// <summary>
    /// 包含的消费服务
    /// </summary>
    public List<ConsumeOrderTimesDto> ConsumeOrderTimes { get; set; } = new();
}
