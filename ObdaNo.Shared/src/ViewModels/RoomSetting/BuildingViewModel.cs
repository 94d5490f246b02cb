/*
 * Drives a building list screen. On load it checks a permission through the power service, caches
 * the system configuration once, decides whether the floor-count field is shown, and fetches all
 * buildings from the API. Create, Update and Delete each check the permission again, open a modal
 * dialog or a confirmation, and then reload the list so the grid matches the server. Print and
 * Export work from the view's data grid rather than from the Buildings collection.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.ReportViewer;
using ObdaNo.Shared.ViewModels.RoomSetting.Buildings;
using ObdaNo.Shared.Views.ReportViewer;
using ObdaNo.Shared.Views.RoomSetting;
using ObdaNo.Shared.Views.RoomSetting.Buildings;
using Furion.Localization;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;
using static System.Windows.Forms.DialogResult;
using Building = ObdaNo.Domain.Model.Entities.Building;

namespace ObdaNo.Shared.ViewModels.RoomSetting;

public partial class BuildingViewModel : UserControlViewModelBase
{
    [ObservableProperty] private ObservableCollection<Building> buildings;
    /// <summary>
    /// Visible only when the last successful read returned no rows. It starts collapsed so the
    /// empty template does not appear before the first load finishes.
    /// </summary>
    [ObservableProperty] private Visibility emptyDataTemplateVisibility;
    private readonly HttpClient httpClient;
    [ObservableProperty] private Building selectedRow;

    private readonly SystemConfigService systemConfigService;

    private SystemConfig _systemConfig;
    private readonly SysPowerServices sysPowerServices;
    /// <summary>
    /// Collapsed when the configuration's UseFloorTable is true, otherwise Visible, which includes
    /// a null value. The create and update dialogs receive the same value.
    /// </summary>
    [ObservableProperty] private Visibility layQuantityVisibility;

    public BuildingViewModel(HttpClient httpClient, SystemConfigService systemConfigService, SysPowerServices sysPowerServices)
    {
        this.httpClient = httpClient;
        this.systemConfigService = systemConfigService;
        this.sysPowerServices = sysPowerServices;
        Buildings = [];
        EmptyDataTemplateVisibility = Visibility.Collapsed;
    }

    public override async Task Loaded(object sender, EventArgs e)
    {
        if (!await HasPower(true))
        {
            View.ShowNoAccessPage();
            return;
        }

        // The ??= fetches the configuration only on the first load. Later loads reuse the cached
        // object, so a configuration change shows up only in a new view model.
        _systemConfig ??= await systemConfigService.GetConfigAsync();
        LayQuantityVisibility = _systemConfig.UseFloorTable == true ? Visibility.Collapsed : Visibility.Visible;

        await Read();
    }

    private async Task<bool> HasPower(bool showError = true)
    {
        // A failed result means access is denied. Its errors are shown only when showError is
        // true.
        var dto = await sysPowerServices.GetPower(9);

        if (dto.Succeeded) return true;
        
        if (showError)
            await View.ShowError(dto.Errors);
        
        return false;
    }

    /// <summary>
    ///     读取楼栋数据
    /// </summary>
    /// <returns></returns>
    [RelayCommand]
    public async Task Read()
    {
        // Disposing the loading handle when the method exits hides the indicator on every path,
        // including the early return on error.
        using var _ = View.ShowLoading();

        var result = await httpClient.PostAsync<List<Building>>("/Api/Building/ReadAll");

        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors);
            return;
        }

        // The list is replaced only after a successful read. On failure the previous rows stay in
        // place.
        Buildings.Clear();
        Buildings.AddRange(result.Data.ToArray());
        EmptyDataTemplateVisibility = Buildings.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
    }

    [RelayCommand]
    public async Task Create()
    {
        if (!await HasPower(true)) return;
        
        var createView = Ioc.Default.GetRequiredService<CreateView>();
        var vm = createView.ViewModel.AS<CreateViewModel>();
        vm.LayQuantityVisibility = LayQuantityVisibility;
        // Gives the dialog this method as its Read callback. Because ShowDialog is modal, the Read
        // call after it runs only once the dialog closes.
        vm.Read = Read;
        createView.ShowDialog((Window)View.ParentView, false);
        await Read();
    }

    [RelayCommand]
    public async Task Update()
    {
        if (SelectedRow == null)
        {
            await View.ShowInfo(L.Text["请选择要修改的记录"]);
            return;
        }
        
        if (!await HasPower(true)) return;
        
        var updateView = Ioc.Default.GetRequiredService<UpdateView>();
        var vm = updateView.ViewModel.AS<UpdateViewModel>();
        // The update dialog receives only the selected row's Id, not the row object.
        vm.Id = SelectedRow.Id;
        vm.LayQuantityVisibility = LayQuantityVisibility;
        updateView.ShowDialog((Window)View.ParentView, false);
        await Read();
    }

    [RelayCommand]
    public async Task Delete()
    {
        if (SelectedRow == null)
        {
            await View.ShowInfo(L.Text["请选择要删除的记录"]);
            return;
        }
        
        if (!await HasPower(true)) return;
        
        // Any answer other than Yes stops here without calling the API.
        var result = await View.ShowConfirm(L.Text["真的要删除所选的记录吗？"]);
        if (result != Yes) return;

        // The Id is appended as a path segment, so Id 5 gives "/Api/Building/Delete/5".
        var dto = await httpClient.PostAsync<bool>($"{"/Api/Building/Delete"}/{SelectedRow.Id}");
        if (!dto.Succeeded)
        {
            await View.ShowError(dto.Errors);
            return;
        }

        // The list is reloaded before the success message, so the deleted row is already gone when
        // the message appears.
        await Read();

        await View.ShowInfo(L.Text["删除成功"]);
    }

    [RelayCommand]
    public void Print()
    {
        var reportViewerView = Ioc.Default.GetRequiredService<WpfReportViewerView>();
        // The report is built from the view's Building grid, with the rdlc path given relative to
        // the application.
        reportViewerView.ViewModel.AS<WpfReportViewerViewModel>()
            .InitReportFromDataGrid("Reports\\Buildings\\Building.rdlc",
                View.AS<BuildingView>().Building);
        reportViewerView.ShowDialog(View.ParentView);
    }

    [RelayCommand]
    public async Task Export()
    {
        // Exports the same grid that Print uses.
        await ExcelHelper.ExportExcelFromDataGrid(this, View.AS<BuildingView>().Building);
    }

    [RelayCommand]
    public void Close()
    {
        View.Close();
    }
}
