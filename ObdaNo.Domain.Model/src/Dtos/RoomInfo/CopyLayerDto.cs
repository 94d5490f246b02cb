using System.Text.Json.Serialization;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Dtos.RoomInfo;

/// <summary>
/// 复制楼层: the rooms of the source layer are copied into the target layer.
/// </summary>
public class CopyLayerDto
{
    public CopyLayerDto()
    {
    }

    [JsonConstructor]
    public CopyLayerDto(Building sourceBuilding, BuildingLayer sourceBuildingLayer, Building targetBuilding, BuildingLayer targetBuildingLayer)
    {
        SourceBuilding = sourceBuilding;
        SourceBuildingLayer = sourceBuildingLayer;
        TargetBuilding = targetBuilding;
        TargetBuildingLayer = targetBuildingLayer;
    }

    public Building SourceBuilding { get; set; }

    public BuildingLayer SourceBuildingLayer { get; set; }

    public Building TargetBuilding { get; set; }

    public BuildingLayer TargetBuildingLayer { get; set; }
}
