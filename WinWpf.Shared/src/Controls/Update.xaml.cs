/*
 * Dialog content for an update prompt, with the version texts, tip and OK label exposed as
 * generated observable properties for binding. Its two generated commands close the enclosing
 * dialog host with Yes or No.
 */
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MaterialDesignThemes.Wpf;

namespace WinWpf.Shared.Controls;

[ObservableObject]
public partial class Update: UserControl
{
    public Update()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The toolkit generator turns each of these fields into a public property that raises change
    /// notifications.
    /// </summary>
    [ObservableProperty] private string okButtonText;

    [ObservableProperty] private string currentVersion;

    [ObservableProperty] private string installedVersion;

    [ObservableProperty] private string updateTip;

    [RelayCommand]
    void CloseDialog()
    {
        DialogHost.CloseDialogCommand.Execute(System.Windows.Forms.DialogResult.No,null);
    }

    [RelayCommand]
    void OkDialog()
    {
        DialogHost.CloseDialogCommand.Execute(System.Windows.Forms.DialogResult.Yes,null);
    }
}
