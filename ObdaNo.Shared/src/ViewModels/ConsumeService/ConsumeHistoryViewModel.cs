/*
 * Shows a filterable history of card consumption records and exports it to Excel. On load it
 * checks permission 51, then fills the consume-type filter and builds the first query. QueryData
 * only stores the current filters in QueryModel; result pages come back through QueryDataCallBack,
 * which fills the record list and the empty-data indicator. Export sends the same filters straight
 * to the server with paging turned off and writes every returned row using the view's data grid.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Model;
using ObdaNo.Domain.Model;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.ConsumeServices;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.QueryModels.ConsumeServices;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.ConsumeService;
using Furion;
using Furion.Localization;
using Microsoft.Win32;
using Serilog;
using Application.Contracts.Dtos;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.ConsumeService;

public partial class ConsumeHistoryViewModel(HttpClient httpClient, SysPowerServices sysPowerServices)
    : UserControlViewModelBase
{
    /// <summary>
    /// Returns true only on success; on failure the errors are shown unless showError is false, so
    /// callers can check quietly.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var powerResult = await sysPowerServices.GetPower(51);
        if (powerResult.Succeeded) return true;
        if (showError) await View.ShowError(powerResult.Errors, "Error");
        return false;
    }

    public override async Task Loaded(object sender, EventArgs e)
    {
        // 验证权限
        if (!await HasPower())
        {
            // Returning here leaves the type list empty and builds no query model.
            View.ShowNoAccessPage();
            return;
        }

        var response = await httpClient.PostAsync<List<CardConsumeType>>("/Api/CardConsumeType/ReadAllEnable");
        if (!response.Succeeded)
        {
            await View.ShowError(response.Errors, "Error");
            // On failure QueryData is not called, so no records are queried.
            return;
        }

        // ClearAll keeps repeated loads from duplicating entries. The "All" entry with TypeCode 0
        // is placed first, but nothing selects it, so TypeCode stays null until the user picks a
        // type.
        CardConsumeTypes.ClearAll().AddItem(new CardConsumeType
        {
            TypeCode = 0,
            ConsumeName = L.Text["全部"]
        }).AddRange(response.Data.ToArray());

        QueryData();
    }

    [ObservableProperty] private ObservableCollection<CardConsumeType> cardConsumeTypes = [];
    [ObservableProperty] private CardConsumeType? selectedCardConsumeType;

    [ObservableProperty] private string? userName;
    [ObservableProperty] private string? cardCode;
    [ObservableProperty] private string? roomName;

    /// <summary>
    /// The default range runs from midnight one month before today to midnight today.
    /// </summary>
    [ObservableProperty] private DateTime startDate = DateTime.Now.Date.AddMonths(-1);
    [ObservableProperty] private DateTime endDate = DateTime.Now.Date;
    [ObservableProperty] private ObservableCollection<ConsumeRecordDto> consumeRecordDtos = [];

    [ObservableProperty] private ConsumeRecordQueryModel queryModel;

    [ObservableProperty] private Visibility emptyDataTemplateVisibility = Visibility.Collapsed;

    [RelayCommand]
    public void QueryData()
    {
        // Only the filters are built here; no request is sent from this method.
        QueryModel = new ConsumeRecordQueryModel
        {
            TypeCode = SelectedCardConsumeType?.TypeCode,
            UserName = UserName,
            RoomName = RoomName,
            CardCode = CardCode,
            StartDate = StartDate,
            EndDate = EndDate
        };
    }

    [RelayCommand]
    public void QueryDataCallBack(PagerDto<ConsumeRecordDto> pagerDto)
    {
        // The empty template appears only when the returned page has zero rows.
        EmptyDataTemplateVisibility = pagerDto.Datas.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        ConsumeRecordDtos.ClearAll().AddRange(pagerDto.Datas.ToArray());
    }

    [RelayCommand]
    public async Task Export()
    {
        // Disposing at the end of the method closes the loading indicator, including on the error
        // return.
        using var loading = View.ShowLoading();
        // The filters are rebuilt from the current fields, so the export reflects unsaved filter
        // edits rather than the last QueryModel.
        var queryDto = new QueryDto<ConsumeRecordQueryModel>(new ConsumeRecordQueryModel
        {
            TypeCode = SelectedCardConsumeType?.TypeCode,
            UserName = UserName,
            RoomName = RoomName,
            CardCode = CardCode,
            StartDate = StartDate,
            EndDate = EndDate
        }, new PaginationModel() { DisablePager = true });

        var response = await httpClient.PostJsonAsync<QueryDto<ConsumeRecordQueryModel>, PagerDto<ConsumeRecordDto>>(
            "/Api/CardConsumeOrders/GetConsumeRecord", queryDto);
        if (!response.Succeeded)
        {
            await View.ShowError(response.Errors, "Error");
            return;
        }

        // The view's QueryDataGrid is passed along with the full row list, not only the rows on
        // the current page.
        await ExcelHelper.ExportExcelFromDataGridUseDatas<ConsumeRecordDto>(
            this, View.AS<ConsumeHistoryView>().QueryDataGrid, response.Data.Datas);
    }
}
