using Domain.Model.Entities;
using Infrastructure.Shared.Extensions;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// A type of in-room service. TypeCode ties orders and records to it.
/// </summary>
public class CardConsumeType : EntityBase
{
    /// <summary>
    /// 消费类型
    /// </summary>
    public byte TypeCode { get; set; }

    /// <summary>
    /// 消费名称，自定义
    /// </summary>
    public string ConsumeName { get; set; }

    /// <summary>
    /// 默认数量
    /// </summary>
    public int? DefaultAmount { get; set; }

    /// <summary>
    /// 是否入住天数，1是，0否
    /// </summary>
    public bool? CountByCheckInDay { get; set; }

    /// <summary>
    /// 启用时间
    /// </summary>
    public TimeOnly? StartTime { get; set; }

    /// <summary>
    /// HH is 24-hour, so 14:05 gives "14:05". A null time gives null, not an empty string.
    /// </summary>
    public string StartTimeString => StartTime?.ToString("HH:mm");

    /// <summary>
    /// 结束时间
    /// </summary>
    public TimeOnly? EndTime { get; set; }
    public string EndTimeString => EndTime?.ToString("HH:mm");
    /// <summary>
    /// 使用时间外卡失效(默认客人退房)
    /// </summary>
    public bool? CardInvalidAtTimeToday { get; set; }

    /// <summary>
    /// 是否启用消费类型
    /// </summary>
    public bool? Enabled { get; set; }
}
