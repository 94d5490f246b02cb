using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// 客房类型 (table roomtype)
/// </summary>
public class RoomType : EntityBase
{
    /// <summary>
    /// 计价方式 (BillRooms.CalcPriceType, 同 EnumCalcPriceType)
    /// </summary>
    public enum hourTypeEnum
    {
        全日房 = ObdaNo.Domain.Shared.EnumCalcPriceType.Whole_Day_Room,
        钟点房 = ObdaNo.Domain.Shared.EnumCalcPriceType.Hour_Room,
        午夜房 = ObdaNo.Domain.Shared.EnumCalcPriceType.Midnight_Room
    }

    public string TypeCode { get; set; }

    public string TypeName { get; set; }

    public int? MaxCardCount { get; set; }

    public decimal? RoomPrice { get; set; }

    public string Remark { get; set; }
}
