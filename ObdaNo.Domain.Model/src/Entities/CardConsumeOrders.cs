using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// Allowed uses of a consume type for one issued card, keyed by AutoCode and TypeCode.
/// </summary>
public class CardConsumeOrders : EntityBase
{
    /// <summary>
    /// 制卡自增号
    /// </summary>
    public int AutoCode { get; set; }

    /// <summary>
    /// 消费类型代号
    /// </summary>
    public byte TypeCode { get; set; }

    /// <summary>
    /// 可使用次数
    /// </summary>
    public int? OrderTimes { get; set; }

    /// <summary>
    /// 剩余次数
    /// </summary>
    public int? LeftTimes { get; set; }

}
