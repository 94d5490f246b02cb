/*
 * Current state of one card, keyed by its card code, plus the auto code of the last card made for
 * it.
 */
using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

public class CardState : EntityBase
{
    public string CardCode { get; set; }

    /// <summary>
    /// 卡状态
    /// </summary>
    public int? State { get; set; }

    /// <summary>
    /// 最后一次制卡的自增号，用来判断解挂是否已使用过
    /// </summary>
    public int? LastMakeCardAutoCode { get; set; }

}
