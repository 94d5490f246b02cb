using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// One use of an in-room service by an issued card. SeqNo orders the uses within AutoCode and
/// TypeCode.
/// </summary>
public class CardConsumeRecords : EntityBase
{
    /// <summary>
    /// 制卡自增号
    /// </summary>
    public int AutoCode { get; set; }

    /// <summary>
    /// 消费类型
    /// </summary>
    public byte TypeCode { get; set; }

    /// <summary>
    /// 顺序号
    /// </summary>
    public int SeqNo { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    public int? ConsumeCount { get; set; }

    /// <summary>
    /// 消费时间
    /// </summary>
    public DateTime? ConsumeDateTime { get; set; }

    /// <summary>
    /// 规定使用次数
    /// </summary>
    public int? OrderTimes { get; set; }

    /// <summary>
    /// 剩余次数
    /// </summary>
    public int? LeftTimes { get; set; }

    /// <summary>
    /// 时间（yyyyMMdd）
    /// </summary>
    public int IDDate { get; set; }

    public string Operator { get; set; }

    public string WorkStation { get; set; }

}
