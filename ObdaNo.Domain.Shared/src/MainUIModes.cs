namespace ObdaNo.Domain.Shared;

/// <summary>
/// 制卡界面模式, 值为所制卡片的卡类型编码 (CardType.TypeCode)
/// </summary>
public enum MainUIModes
{
    /// <summary>
    /// 多门卡 (员工卡 STAFF_CARD)
    /// </summary>
    MutiDoorCard = UseReplaceNoCardType.STAFF_CARD
}
