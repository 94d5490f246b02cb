/*
 * Lists area records fetched from the server in a grid and lets the user create, edit, delete,
 * print or export them. Loading, create, update and delete each pass a permission check through
 * the power service first, and a failed check on load swaps the content for a no-access page.
 * Create and update open modal dialogs and then re-read the whole list; delete posts the selected
 * row's id and re-reads on success. Print and export take their rows from the view's data grid,
 * not from AreaInfos.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Domain.Model.Entities;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.ReportViewer;
using ObdaNo.Shared.ViewModels.RoomSetting.AreaInfos;
using ObdaNo.Shared.Views.ReportViewer;
using ObdaNo.Shared.Views.RoomSetting;
using ObdaNo.Shared.Views.RoomSetting.AreaInfos;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Windows;
using Furion.Localization;
using ObdaNo.Shared.ViewModels.Base;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.RoomSetting;

public partial class AreaInfoViewModel : UserControlViewModelBase
{
    private HttpClient _httpClient;

    private SysPowerServices _sysPowerServices;

    /// <summary>
    /// The collection starts empty and the empty-data placeholder is visible until the first
    /// successful Read fills the grid.
    /// </summary>
    public AreaInfoViewModel(HttpClient httpClient, SysPowerServices sysPowerServices)
    {
        _httpClient = httpClient;
        _sysPowerServices = sysPowerServices;
        AreaInfos = new ObservableCollection<AreaInfo>();
        EmptyDataTemplateVisibility = Visibility.Visible;
    }

   [ObservableProperty]
   private ObservableCollection<AreaInfo> areaInfos;

   [ObservableProperty]
   private Visibility emptyDataTemplateVisibility;

   [ObservableProperty]
   private AreaInfo selectedRow;

    /// <summary>
    /// HasPower has already shown any error before the no-access page replaces the content, and no
    /// data is requested without permission.
    /// </summary>
    public override async Task Loaded(object sender, EventArgs e)
    {
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
            return;
        }

        await Read();
    }

    /// <summary>
    /// Queries the power service with a fixed code and an empty second argument. Any failed result
    /// returns false, and its errors are shown on the parent view unless showError is false.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var ret = await _sysPowerServices.GetPower(10, "");
        if (ret.Succeeded) return true;

        if (showError)
        {
            await View.ParentView.ShowError(ret.Errors, "Error");
        }

        return false;
    }
    
    [RelayCommand]
    public async Task Read()
    {
        // The loading indicator is disposed when the method exits, including the early return
        // after an error.
        using var loading = View.ParentView.ShowLoading();

        var ret = await _httpClient.PostAsync<List<AreaInfo>>(@"/Api/AreaInfo/ReadAll");
        if (!ret.Succeeded)
        {
            await View.ParentView.ShowError(ret.Errors, "Error");
            return;
        }

        // The existing collection is cleared and refilled rather than replaced; on a failed
        // request its old contents stay.
        AreaInfos.ClearAll().AddRange(ret.Data.ToArray());
        // The placeholder is shown only when the server returns no rows: 0 rows gives Visible, 3
        // rows gives Collapsed.
        this.EmptyDataTemplateVisibility = AreaInfos.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
    }

    [RelayCommand]
    public async Task Create()
    {
        if (!await HasPower())
        {
            return;
        }

        var view = Ioc.Default.GetRequiredService<CreateView>();
        // Passing our Read lets the create dialog refresh the list itself; the list is also
        // re-read after the dialog closes.
        view.ViewModel.AS<CreateViewModel>().Read = Read;
        view.ShowDialog(View.ParentView, false);
        await Read();
    }

    [RelayCommand]
    public async Task Update()
    {
        // Selection is checked before permission, so a missing selection only shows a prompt and
        // never calls the power service.
        if (SelectedRow == null)
        {
            await View.ParentView.ShowInfo(L.Text["请选择要修改的记录"], "Information");
            return;
        }

        if (!await HasPower())
        {
            return;
        }

        var view = Ioc.Default.GetRequiredService<UpdateView>();
        // The dialog receives only the record id, not the row object.
        view.ViewModel.AS<UpdateViewModel>().Id = SelectedRow.Id;
        view.ShowDialog(View.ParentView, false);
        await Read();
    }

    [RelayCommand]
    public async Task Delete()
    {
        if (SelectedRow == null)
        {
            await View.ParentView.ShowInfo(L.Text["请选择要删除的记录"], "Information");
            return;
        }

        // Confirmation comes before the permission check; any answer other than Yes cancels.
        if (await View.ParentView.ShowConfirm(L.Text["真的要删除所选的记录吗？"], "Question") !=
            System.Windows.Forms.DialogResult.Yes)
        {
            return;
        }

        if (!await HasPower(true))
        {
            return;
        }

        // The id is appended as a path segment, so id 5 posts to /Api/AreaInfo/Delete/5.
        var ret = await _httpClient.PostAsync<bool>($"{"/Api/AreaInfo/Delete"}/{SelectedRow.Id}");
        if (!ret.Succeeded)
        {
            await View.ParentView.ShowError(ret.Errors, "Error");
            return;
        }

        await Read();
        // The success message appears only after the list has been re-read.
        await View.ParentView.ShowInfo(L.Text["删除成功"], "Information");
    }

    [RelayCommand]
    public void Print()
    {
        var view = Ioc.Default.GetRequiredService<WpfReportViewerView>();
        view.ViewModel.AS<WpfReportViewerViewModel>()
            .InitReportFromDataGrid(@"Reports\AreaInfos\AreaInfo.rdlc",
                View.AS<AreaInfoView>().AreaInfo);
        view.ShowDialog(View.ParentView);
    }

    [RelayCommand]
    public async Task Export()
    {
        // Passes this view model together with the grid, whose rows are exported.
        await ExcelHelper.ExportExcelFromDataGrid(this, View.AS<AreaInfoView>().AreaInfo);
    }

    [RelayCommand]
    public void Close()
    {
        View.Close();
    }
}
