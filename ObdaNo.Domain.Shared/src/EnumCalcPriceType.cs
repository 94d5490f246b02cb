namespace ObdaNo.Domain.Shared;

/// <summary>
///     计价方式: 0-整天, 1-钟点房, 2-午夜房 (CustomerType/BillRooms.CalcPriceType)
/// </summary>
public enum EnumCalcPriceType
{
    Whole_Day_Room = 0,
    Hour_Room = 1,
    Midnight_Room = 2
}
