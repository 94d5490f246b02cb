namespace Infrastructure.Shared.Models;

// 卡类型编码与 ObdaNo.Domain.Shared.CardType 的 TypeCode 相同 (0 授权卡, 1 宾客卡, 3 楼栋卡, 6 安装卡, 99 空白卡),
// 发卡器 (stubs/LockSDK) 在 CARD_INFO.CardType 中写入同样的数值

/// <summary>
/// 卡类型
/// </summary>
public enum EnumCardType
{
    房卡 = 1,
    空白 = 99,
}

/// <summary>
/// 卡类型
/// </summary>
public enum CardTypeEnum
{
    授权卡 = 0,
    宾客卡 = 1,
}

/// <summary>
/// 卡类型
/// </summary>
public enum EmCardType : byte
{
    INSTALL_CARD = 6,
}

/// <summary>
/// 卡类型编码 (byte, 供 GetReplaceNoDto / MakeCardRecord.CardTypeCode 使用)
/// </summary>
public static class KKeyCardType
{
    public const byte BUILDING_CARD = 3;
}

/// <summary>
/// 写卡处理状态
/// </summary>
public enum WriteCardHandleStateEnum
{
    /// <summary>
    /// 回收 (退卡后卡状态为 0, 同 ReturnCardDto.CardState)
    /// </summary>
    回收 = 0,
}
