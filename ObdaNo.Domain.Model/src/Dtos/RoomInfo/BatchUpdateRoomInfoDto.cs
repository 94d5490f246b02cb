namespace ObdaNo.Domain.Model.Dtos.RoomInfo;

/// <summary>
/// 批量修改客房
/// </summary>
public class BatchUpdateRoomInfoDto
{
    public int[] UpdateIds { get; set; }

    public int? Area1 { get; set; }

    public int? RoomTypeId { get; set; }

    public decimal? RoomPrice { get; set; }

    public string Remark { get; set; }
}
