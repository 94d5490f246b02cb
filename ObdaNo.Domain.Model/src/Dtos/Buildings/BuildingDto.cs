/*
 * Grid row for one building. Of its own members, only the toolkit-generated IsMakeInstallCard
 * notifies on change, and ShowAll defaults to false.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ObdaNo.Domain.Model.Dtos.Buildings;

public partial class BuildingDto : DataGridDto
{
    public string? BuildingCode { get; set; }

    public string? BuildingName { get; set; }

    public short? LayQuantity { get; set; }

    public string? BuildingReplaceNo { get; set; }

    public bool ShowAll { get; set; }

    [ObservableProperty]
    private bool? _IsMakeInstallCard;
}
