using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// 房间的在用卡号
/// </summary>
public class RoomCardCodeList : EntityBase
{
    public string BuildingCode { get; set; }

    public string LayerCode { get; set; }

    public string RoomCode { get; set; }

    public string SubRoomCode { get; set; }

    public string CardCode { get; set; }

    public byte? CardType { get; set; }

    public string KeyType { get; set; }

    public string UserName { get; set; }

    public string IDType { get; set; }

    public string IDCode { get; set; }
}
