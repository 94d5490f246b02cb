/*
 * Input for a bill handled without a card; BillInfo, BillRoom and OldBillRoom start as null! and
 * must be assigned by the caller.
 */
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;

namespace ObdaNo.Domain.Model.Dtos.BillInfos;

/// <summary>
/// 无卡发卡模型
/// </summary>
public class NoIssueGuestCardDto
{
    public IssueGuestCardMode IssueGuestCardMode { get; set; } = IssueGuestCardMode.Bill;

    public BillInfo BillInfo { get; set; } = null!;
    public BillRoomDto BillRoom { get; set; } = null!;

    /// <summary>
    /// 挂房时原始的客账对象
    /// </summary>
    public BillRoomDto OldBillRoom { get; set; } = null!;
}
