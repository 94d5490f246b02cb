/*
 * Grid row for one building floor; being partial lets the toolkit generate a notifying
 * IsMakeInstallCard property from the nullable field.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ObdaNo.Domain.Model.Dtos.BuildingLayers;

public partial class BuildingLayerDto : DataGridDto
{
    public string? BuildingCode { get; set; }

    public string? BuildingName { get; set; }

    public string? LayerCode { get; set; }

    public string? LayerName { get; set; }

    public string? Remark { get; set; }

    [ObservableProperty]
    private bool? _IsMakeInstallCard;
}
