/*
 * Reads the system configuration when the view loads and shows the building layer view only when
 * UseFloorTable is true.
 */
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.RoomSetting;

public partial class RoomSettingViewModel(SystemConfigService systemConfigService) : ViewModelBase
{
    [ObservableProperty]
    private int _selectedIndex;

    [ObservableProperty]
    private Visibility _buildingLayerViewVisibility;

    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        var systemConfig = await systemConfigService.GetConfigAsync();
        // Only a value of exactly true makes the view visible; any other value collapses it.
        BuildingLayerViewVisibility =
            systemConfig.UseFloorTable == true ? Visibility.Visible : Visibility.Collapsed;
    }
}
