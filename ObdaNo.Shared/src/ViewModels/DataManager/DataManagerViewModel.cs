/*
 * Exposes a SelectedIndex with change notification, generated by ObservableProperty, and hands
 * Loaded straight to the base view model.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using ObdaNo.Shared.ViewModels.Base;
using System.Windows;

namespace ObdaNo.Shared.ViewModels.DataManager;

public partial class DataManagerViewModel : ViewModelBase
{

    public DataManagerViewModel()
    {

    }

    [ObservableProperty]
    int selectedIndex;

    public override Task Loaded(object sender, RoutedEventArgs e)
    {
        return base.Loaded(sender, e);
    }
}
