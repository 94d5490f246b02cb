/*
 * Runs the room type list screen: it checks permission, loads the list from the server, and opens
 * create and update dialogs. It also deletes, prints and exports room types. On load, the system
 * configuration's run mode decides whether price or card count columns show, and these
 * visibilities are passed on to the dialogs. Every change ends with Read, which reloads the whole
 * list from the server.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Domain.Model.Entities;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.ReportViewer;
using ObdaNo.Shared.Views.ReportViewer;
using ObdaNo.Shared.Views.RoomSetting;
using ObdaNo.Shared.Views.RoomSetting.RoomTypes;
using Furion.Localization;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Windows;
using Z.ExtensionMethods.VB;
using CreateViewModel = ObdaNo.Shared.ViewModels.RoomSetting.RoomTypes.CreateViewModel;
using UpdateViewModel = ObdaNo.Shared.ViewModels.RoomSetting.RoomTypes.UpdateViewModel;

namespace ObdaNo.Shared.ViewModels.RoomSetting;

public partial class RoomTypeViewModel(
    HttpClient httpClient,
    SystemConfigService systemConfigService,
    SysPowerServices sysPowerServices) : UserControlViewModelBase
{
    [ObservableProperty]
    private ObservableCollection<Domain.Model.Entities.RoomType> _roomTypes = [];

    [ObservableProperty]
    private Visibility _emptyDataTemplateVisibility = Visibility.Collapsed;

    [ObservableProperty]
    private Domain.Model.Entities.RoomType? _selectedRow;


    //酒店
    [ObservableProperty]
    private Visibility _roomPriceVisibility;

    //电梯
    [ObservableProperty]
    private Visibility _maxCardCountVisibility;

    /// <summary>
    /// Cached after the first successful load by the ??= in Loaded, so later loads reuse it without
    /// another request.
    /// </summary>
    private SystemConfig? _systemConfig;

    public override async Task Loaded(object sender, EventArgs e)
    {
        // Without permission the no-access page replaces the content, and neither the
        // configuration nor the list is loaded.
        var hasPower = await HasPower();
        if (!hasPower)
        {
            View.ShowNoAccessPage();
            return;
        }

        _systemConfig ??= await systemConfigService.GetConfigAsync();
        // Hotel mode shows prices, while Lift or Menjin mode shows the card count. Any other mode
        // collapses both.
        RoomPriceVisibility = _systemConfig.AppRunMode == AppRunMode.Hotel ? Visibility.Visible : Visibility.Collapsed;
        MaxCardCountVisibility = _systemConfig.AppRunMode is AppRunMode.Lift or AppRunMode.Menjin
            ? Visibility.Visible
            : Visibility.Collapsed;

        await Read();
    }

    /// <summary>
    /// Create, Update and Delete repeat this check before acting. A failed result returns false,
    /// and its errors are displayed only when showError is true.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var canReadResult = await sysPowerServices.GetPower(8, "");
        if (canReadResult.Succeeded)
        {
            return true;
        }

        if (showError)
        {
            await View.ShowError(canReadResult.Errors);
        }
        return false;
    }

    [RelayCommand]
    public async Task Read()
    {
        // The loading indicator is disposed when the method exits, including the early return
        // after a failed read.
        using var loading = View.ShowLoading();
        var readResult = await httpClient.PostAsync<List<Domain.Model.Entities.RoomType>>("/Api/RoomType/ReadAll");
        if (!readResult.Succeeded)
        {
            await View.ShowError(readResult.Errors);
            return;
        }

        // Remarks are translated in place before binding, and a null remark stays null.
        foreach (var roomType in readResult.Data!)
        {
            roomType.Remark = roomType.Remark?.TranslateL()!;
        }
        // Replaces the contents of the existing collection rather than assigning a new one to
        // RoomTypes.
        RoomTypes.ClearAll().AddRangeX(readResult.Data!);
        // A read that returns zero rows shows the empty-data template instead of an empty grid.
        EmptyDataTemplateVisibility = RoomTypes.Count <= 0 ? Visibility.Visible : Visibility.Collapsed;
    }


    [RelayCommand]
    public async Task Create()
    {
        if (!await HasPower())
        {
            return;
        }

        var createView = Ioc.Default.GetRequiredService<CreateView>();
        var createViewModel = createView.ViewModel.AS<CreateViewModel>();
        createViewModel.RoomPriceVisibility = RoomPriceVisibility;
        createViewModel.MaxCardCountVisibility = MaxCardCountVisibility;
        // Gives the dialog a way to refresh this list. The list is still reloaded after the dialog
        // returns.
        createViewModel.Read = Read;
        createView.ShowDialog((Window)View.ParentView);
        await Read();
    }

    [RelayCommand]
    public async Task Update()
    {
        // The selection is checked before permission, so an empty selection never triggers a
        // permission request.
        if (SelectedRow is null)
        {
            await View.ShowInfo(L.Text["请选择要修改的记录"]);
            return;
        }

        if (!await HasPower())
        {
            return;
        }

        var view = Ioc.Default.GetRequiredService<UpdateView>();
        // The dialog view model needs the Id and the visibilities before ShowDialog, so it loads
        // the right record with the same columns shown.
        view.ViewModel.AS<UpdateViewModel>().Id = SelectedRow.Id;
        view.ViewModel.AS<UpdateViewModel>().RoomPriceVisibility = RoomPriceVisibility;
        view.ViewModel.AS<UpdateViewModel>().MaxCardCountVisibility = MaxCardCountVisibility;
        view.ShowDialog((Window)View.ParentView);
        await Read();
    }

    [RelayCommand]
    public async Task Delete()
    {
        if (SelectedRow is null)
        {
            await View.ShowInfo(L.Text["请选择要删除的记录"]);
            return;
        }

        if (!await HasPower())
        {
            return;
        }

        var confirm = await View.ShowConfirm(L.Text["真的要删除所选的记录吗？"]);
        // Any answer other than Yes cancels the delete without calling the server.
        if (confirm != System.Windows.Forms.DialogResult.Yes)
            return;

        // For Id 5 this posts to /Api/RoomType/Delete/5.
        var result = await httpClient.PostAsync<bool>($"{"/Api/RoomType/Delete"}/{SelectedRow.Id}");
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors);
            return;
        }

        // The list is reloaded before the success message, so the deleted row is gone when the
        // user sees it.
        await Read();
        await View.ShowInfo(L.Text["删除成功"]);
    }

    [RelayCommand]
    public void Print()
    {
        var view = Ioc.Default.GetRequiredService<WpfReportViewerView>();
        // The report is built from the rows currently bound to the view's RoomType grid, using the
        // RoomType.rdlc layout.
        view.ViewModel.AS<WpfReportViewerViewModel>().InitReportFromDataGrid("Reports\\RoomTypes\\RoomType.rdlc", View.AS<RoomTypeView>().RoomType);
        view.ShowDialog(View.ParentView);
    }

    [RelayCommand]
    public async Task Export()
    {
        // Exports the same grid that Print uses.
        await ExcelHelper.ExportExcelFromDataGrid(this, View.AS<RoomTypeView>().RoomType);
    }

    [RelayCommand]
    public void Close()
    {
        View.Close();
    }
}
