namespace ObdaNo.Domain.Model.Dtos.RoomType;

/// <summary>
/// 客房类型 (client list)
/// </summary>
public class RoomTypeDto
{
    public int Id { get; set; }

    public string TypeCode { get; set; }

    public string TypeName { get; set; }

    public int? MaxCardCount { get; set; }

    public decimal? RoomPrice { get; set; }

    public string Remark { get; set; }
}
