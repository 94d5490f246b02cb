namespace ObdaNo.Domain.Shared;

/// <summary>
/// 计价方式 (EnumCalcPriceType 的客户端名称)
/// </summary>
public enum CalcPriceTypeValue
{
    DayRoom = EnumCalcPriceType.Whole_Day_Room,
    RentByHour = EnumCalcPriceType.Hour_Room,
    NoonNight = EnumCalcPriceType.Midnight_Room
}
