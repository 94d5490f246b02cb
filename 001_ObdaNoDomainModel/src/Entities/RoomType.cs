using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// 客房类型 (table roomtype)
/// </summary>
public class RoomType : EntityBase
{
    public string TypeCode { get; set; }

    public string TypeName { get; set; }

    public int? MaxCardCount { get; set; }

    public decimal? RoomPrice { get; set; }

    public string Remark { get; set; }
}
