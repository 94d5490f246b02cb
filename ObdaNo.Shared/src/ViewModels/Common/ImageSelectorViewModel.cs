/*
 * Lets the user pick or delete an image file from a list of paths that the caller places in
 * ImageSources before the view loads. The selected path itself is the result. Ok only checks that
 * something is selected and sets the dialog result. Delete removes the file from disk and its
 * entry from the list after the user confirms.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Furion.Localization;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.Common;

public partial class ImageSelectorViewModel : Base.ViewModelBase
{

    [ObservableProperty]
    private ObservableCollection<string> _ImageSources = [];

    [ObservableProperty]
    private string _SelectedImageSource;

    [ObservableProperty]
    private Visibility _ImageSourcesVisibility = Visibility.Collapsed;

    public override Task Loaded(object sender, RoutedEventArgs e)
    {
        // Shows the empty-state element only when no paths were supplied.
        if (ImageSources.Count == 0)
        {
            ImageSourcesVisibility = Visibility.Visible;
        }

        return base.Loaded(sender, e);
    }

    [RelayCommand]
    public async Task Delete()
	{
        if (SelectedImageSource == null)
        {
            await ViewModelBaseExtend.ShowInfo(View, L.Text["请选择要删除的图片"], "Information");
            return;
        }

        if (await ViewModelBaseExtend.ShowConfirm(View, L.Text["确定要删除选中图片吗?"], "Question") != System.Windows.Forms.DialogResult.Yes)
        {
            return;
        }

        // The existence check means a file that is already gone causes no failure, and its entry
        // is still dropped from the list.
        if (File.Exists(SelectedImageSource))
        {
            File.Delete(SelectedImageSource);
        }
		ImageSources.Remove(SelectedImageSource);

		if (ImageSources.Count == 0)
		{
			ImageSourcesVisibility = Visibility.Visible;
		}
	}

	[RelayCommand]
	public async Task Ok()
	{
		if (SelectedImageSource == null)
		{
			await ViewModelBaseExtend.ShowInfo(View, L.Text["请选择要使用的图片"], "Information");
			return;
		}
        View.DialogResult = true;
	}

    [RelayCommand]
    public void Close()
    {
        this.View.Close();
    }
}
