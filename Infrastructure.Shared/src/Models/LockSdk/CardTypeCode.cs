namespace Infrastructure.Shared.Models;

/// <summary>
/// 卡类型编码 (与 ObdaNo.Domain.Shared.CardType 的 TypeCode 相同, 供 MakeCardRecord.CardTypeCode / CardType 使用)
/// </summary>
public enum CardTypeCode : byte
{
    CHIEF_CARD = 5,
    CHECKOUT_CARD = 14,
    LOCK_SETTING_CARD = 18,
    JOIN_NET_CARD = 21,
    EXIT_NET_CARD = 22,
}
