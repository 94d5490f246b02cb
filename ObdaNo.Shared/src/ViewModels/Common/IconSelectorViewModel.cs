/*
 * Lets the user pick or delete an icon from a name-to-path map that the caller places in
 * ImageSources before the view loads. Loaded copies the map's keys into KindSources for display.
 * Delete and Ok both turn the selected key back into a file path through that map. After
 * confirmation, Delete removes both the file and the list entry. Ok stores the path in
 * SelectedKindPath and sets the dialog result.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Furion.Localization;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using WinWpf.Shared.ViewModels.Base;
using System.Collections.Generic;

namespace ObdaNo.Shared.ViewModels.Common;

public partial class IconSelectorViewModel : Base.ViewModelBase
{

	public Dictionary<string, string> ImageSources { get; set; } = [];

	[ObservableProperty]
	private ObservableCollection<string> kindSources = [];

	[ObservableProperty]
	private string selectedKind;

	/// <summary>
	/// Only Delete and Ok fill this, so a caller reads it after the dialog returns true.
	/// </summary>
	public string? SelectedKindPath { get; set; }

	[ObservableProperty]
	private Visibility kindSourcesVisibility = Visibility.Collapsed;

	public override Task Loaded(object sender, RoutedEventArgs e)
	{
		foreach (var imageSource in ImageSources)
		{
			KindSources.Add(imageSource.Key);
		}
		// Shows the empty-state element when the map had no entries.
		if (KindSources.Count == 0)
		{
			KindSourcesVisibility = Visibility.Visible;
		}

		return base.Loaded(sender, e);
	}

	[RelayCommand]
	public async Task Delete()
	{
		if (SelectedKind == null)
		{
			await ViewModelBaseExtend.ShowInfo(View, L.Text["请选择要删除的图标"], "Information");
			return;
		}

		if (await ViewModelBaseExtend.ShowConfirm(View, L.Text["确定要删除选中图标吗?"], "Question") != System.Windows.Forms.DialogResult.Yes)
		{
			return;
		}

		// The selected key must exist in ImageSources, or this lookup throws before anything is
		// deleted.
		this.SelectedKindPath = ImageSources[this.SelectedKind];
		if (File.Exists(SelectedKindPath))
		{
			File.Delete(SelectedKindPath);
		}
		KindSources.Remove(SelectedKind);

		if (KindSources.Count == 0)
		{
			KindSourcesVisibility = Visibility.Visible;
		}
	}



	[RelayCommand]
	public async Task Ok()
	{
		if (SelectedKind == null)
		{
			await ViewModelBaseExtend.ShowInfo(View, L.Text["请选择要使用的图标"], "Information");
			return;
		}
		this.SelectedKindPath = ImageSources[SelectedKind];
		View.DialogResult = true;
	}

	[RelayCommand]
	public void Close()
	{
		View.Close();
	}
}
