namespace ObdaNo.Domain.Model.Dtos.RoomCardCodeList;

/// <summary>
/// 电子锁请求授权卡Dto
/// </summary>
public class GetRoomCardDto
{
    /// <summary>
    /// 楼栋
    /// </summary>
    public string BuildingCode { get; set; }

    /// <summary>
    /// 楼层
    /// </summary>
    public string LayerCode { get; set; }

    /// <summary>
    /// 房号
    /// </summary>
    public string RoomCode { get; set; }

    /// <summary>
    /// 子房号
    /// </summary>
    public string SubRoomCode { get; set; }

    /// <summary>
    /// 0-授权卡
    /// 1-工作卡
    /// </summary>
    public int CardState { get; set; }

    /// <summary>
    /// 客账单号
    /// </summary>
    public string BillNo { get; set; }
}
