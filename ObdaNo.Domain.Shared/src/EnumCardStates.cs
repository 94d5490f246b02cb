namespace ObdaNo.Domain.Shared;

/// <summary>
///     房卡状态, same values as <see cref="CardStateConsts"/>
/// </summary>
public enum EnumCardStates
{
    UNUSE = CardStateConsts.UNUSE,
    INUSE = CardStateConsts.INUSE,
    LOST = CardStateConsts.LOST,
    RESERVE = CardStateConsts.RESERVE,
    LOSTORDER = CardStateConsts.LOSTORDER
}
