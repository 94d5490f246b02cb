/*
 * Lists the LMS interface variable definitions fetched from the server in a grid, and lets the
 * user reload, delete, export or close it. Loaded triggers Read. Delete calls Read again after a
 * successful server delete so the grid matches the server. Delete's only input is SelectedRow,
 * which is bound from the view. Export reads the view's data grid rather than the collection.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Windows;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Model.Entities;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.SysManagement;
using Furion.Localization;
using LockSDK.Api;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods;

namespace ObdaNo.Shared.ViewModels.SysManagement;

public partial class LmsInterfaceViewModel(HttpClient httpClient) : UserControlViewModelBase
{
    private readonly HttpClient _httpClient = httpClient;

    [ObservableProperty] private ObservableCollection<SysVarDefine> _sysVarDefines = [];
    /// <summary>
    /// Shown only when a successful read returns no rows; it stays collapsed until a read completes
    /// successfully.
    /// </summary>
    [ObservableProperty] private Visibility _emptyDataTemplateVisibility = Visibility.Collapsed;
    [ObservableProperty] private SysVarDefine _selectedRow;

    public override async Task Loaded(object sender, EventArgs e)
    {
        await Read();
    }

    [RelayCommand]
    public async Task Read()
    {
        var loading = View.ParentView.ShowLoading();

        try
        {
            var re = await _httpClient.PostAsync<List<SysVarDefine>>("/Api/SysVarDefine/GetLMSInterface");

            // On failure the errors are shown and the existing rows are left as they were; the
            // finally block still closes the loading indicator.
            if (!re.Succeeded)
            {
                await View.ParentView.ShowError(re.Errors);
                return;
            }

            // Clearing before adding replaces the rows rather than appending to them, so repeated
            // reads never duplicate rows.
            SysVarDefines.Clear();
            SysVarDefines.AddRange(re.Data.ToArray());
            EmptyDataTemplateVisibility = SysVarDefines.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
        }
        finally
        {
            loading?.Dispose();
        }
    }

    [RelayCommand]
    public async Task Delete()
    {
        if (SelectedRow == null)
        {
            await View.ShowInfo(L.Text["请选择要删除的记录"]);
            return;
        }

        // Only an explicit Yes proceeds; any other dialog result cancels the delete without
        // contacting the server.
        var re = await View.ShowConfirm(L.Text["是否确定要删除所选记录?"]);

        if (re != System.Windows.Forms.DialogResult.Yes)
        {
            return;
        }

        var result = await _httpClient.PostAsync<bool>($"/Api/SysVarDefine/Delete/{SelectedRow.Id}");

        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors);
            return;
        }

        await View.ShowInfo(L.Text["删除成功"]);
        await Read();
    }

    [RelayCommand]
    public async Task Export()
    {
        await ExcelHelper.ExportExcelFromDataGrid(this, View.AS<LmsInterfaceView>().SysVarDefine);
    }

    [RelayCommand]
    public void Close()
    {
        View.Close();
    }
}
