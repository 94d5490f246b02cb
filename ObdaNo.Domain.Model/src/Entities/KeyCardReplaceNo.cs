using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// Replace-card prefix per card type and room.
/// </summary>
public class KeyCardReplaceNo : EntityBase
{
    /// <summary>
    /// 卡类型
    /// </summary>
    public byte CardTypeCode { get; set; }

    /// <summary>
    /// 房间ID
    /// </summary>
    public int? RoomInfoId { get; set; }

    /// <summary>
    /// 替换卡前2个字符
    /// </summary>
    public byte ReplaceNo { get; set; }

}
