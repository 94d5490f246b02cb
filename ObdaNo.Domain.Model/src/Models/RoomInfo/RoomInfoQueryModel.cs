/*
 * Room query filters by room type, building, layer and name, plus an optional check of building
 * rights for one operator ID.
 */
using Domain.Model;

namespace ObdaNo.Domain.Model.Models.RoomInfo;

public class RoomInfoQueryModel : QueryModel
{
    public int? RoomTypeId { get; set; }

    public string BuildingCode { get; set; }

    public string LayerCode { get; set; }

    public string RoomName { get; set; }

    public bool? CheckBuildingPower { get; set; }
    public string CheckOperatorID { get; set; }
}
