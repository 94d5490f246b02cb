/*
 * Loads the system configuration when the view loads and shows or hides the CanCuxConsumeType
 * option. If it is hidden while index 0 is selected, the selection moves to index 1.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using System.Threading.Tasks;
using System.Windows;

namespace ObdaNo.Shared.ViewModels.ConsumeService;

public partial class ConsumeServiceViewModel : ViewModelBase
{
    #region Attribute

    private readonly SystemConfigService systemConfigService;

    #endregion

    #region  Properties

    [ObservableProperty]
    private int selectedIndex;

    [ObservableProperty]
    private Visibility canCuxConsumeType;

    #endregion

    #region Constructor

    public ConsumeServiceViewModel(SystemConfigService systemConfigService)
    {
        this.systemConfigService = systemConfigService;
    }

    #endregion

    #region Public   

    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        var systemConfig = await systemConfigService.GetConfigAsync();
        // A null flag counts as false through GetValueOrDefault, so the option becomes Hidden.
        CanCuxConsumeType = systemConfig.System_CanCuxConsumeType.GetValueOrDefault() ? Visibility.Visible : Visibility.Hidden;
        // With the option Hidden, index 0 becomes 1, while any other index is kept as it is.
        if (CanCuxConsumeType == Visibility.Hidden && SelectedIndex == 0)
        {
            SelectedIndex = 1;
        }
    }

    #endregion
}
