/*
 * Log row for a card state: the CardStateId it points to, a copy of that state's code, state and
 * auto code, the action text and a processed flag.
 */
using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

public class CardStateLog : EntityBase
{
    public int CardStateId { get; set; }

    public string CardCode { get; set; }

    public int? State { get; set; }

    public int? LastMakeCardAutoCode { get; set; }

    /// <summary>
    /// 卡操作
    /// </summary>
    public string Action { get; set; }

    /// <summary>
    /// 是否处理
    /// </summary>
    public bool IsProcess { get; set; }

}
