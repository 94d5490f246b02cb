using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// PMS 发卡任务
/// </summary>
public class NeedForIssueCard : EntityBase
{
    /// <summary>
    /// PMS 行号 (BillRooms.PMSLineId)
    /// </summary>
    public int? SeqNo { get; set; }

    public bool? Uploaded { get; set; }

    /// <summary>
    /// PMSOrderStatusEnum
    /// </summary>
    public int? MissionStatus { get; set; }
}
