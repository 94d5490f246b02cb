/*
 * Controls which system-management sub-views are shown: each field becomes an observable
 * Visibility property, and Loaded reads the system config to decide whether the language editor
 * appears.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.SysManagement;

public partial class SysManagementViewModel(SystemConfigService systemConfigService) : ViewModelBase
{
    [ObservableProperty] private int selectedIndex;

    [ObservableProperty] private Visibility lmsInterfaceViewVisibility = Visibility.Collapsed;

    [ObservableProperty]
    private Visibility cuxCustomerTypeViewVisibility = Visibility.Visible;

    /// <summary>
    /// With no initializer this starts at the enum default, Visibility.Visible, until Loaded
    /// assigns it.
    /// </summary>
    [ObservableProperty] private Visibility lanEditorViewVisibility;

    [ObservableProperty] private Visibility paperTypeViewVisibility = Visibility.Collapsed;

    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        var systemConfig = await systemConfigService.GetConfigAsync();
        
        // Reapplies the initial values on every load, so earlier changes are undone.
        LmsInterfaceViewVisibility = Visibility.Collapsed;
        CuxCustomerTypeViewVisibility = Visibility.Visible;
        // Only a config value of true shows the editor; any other value collapses it.
        LanEditorViewVisibility =
            (systemConfig.EnableMutiLan == true ? Visibility.Visible : Visibility.Collapsed);
        PaperTypeViewVisibility = Visibility.Collapsed;
    }
}
