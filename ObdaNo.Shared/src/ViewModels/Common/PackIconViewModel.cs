/*
 * Shows a picker dialog for Material Design pack icons. When the view loads, it fills Kinds with
 * the PackIconKind names in sorted order, and the chosen name is held in SelectedKind. Ok closes
 * the window with a true dialog result only once a name is chosen; Close shuts it without setting
 * a result.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using ObdaNo.Shared.ViewModels.Base;

using Furion.Localization;

using MaterialDesignThemes.Wpf;

using System.Collections.ObjectModel;
using System.Windows;

using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.Common;

public partial class PackIconViewModel : ViewModelBase
{
    public PackIconViewModel() : base()
    {
    }

    [ObservableProperty]
    private ObservableCollection<string> kinds = [];

    [ObservableProperty]
    private string? selectedKind;

    public override Task Loaded(object sender, RoutedEventArgs e)
    {
        var list = Enum.GetNames(typeof(PackIconKind)).OrderBy(x => x).ToArray();
        Kinds.AddRange(list);
        return base.Loaded(sender, e);
    }

    [RelayCommand]
    public async Task Ok()
    {
        // Returns early, so DialogResult stays unset and the dialog stays open for another choice.
        if (SelectedKind == null)
        {
            await View.ShowInfo(L.Text["请选择要使用的图标"], "Information");
            return;
        }
        ((Window)View).DialogResult = true;
    }

    [RelayCommand]
    public void Close()
    {
        ((Window)View).Close();
    }
}
