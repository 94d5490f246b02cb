/*
 * Backs a screen that lists checked-in bills filtered by room name. Loaded first checks permission
 * 31 through SysPowerServices, then fills the customer type, paper type, room type, price type and
 * area lookups, stopping at the first failed request, and only then calls QueryData. QueryData
 * just replaces QueryModel with one carrying RoomName, while QueryDataCallBack takes a page of
 * results and refreshes BillInfoDtos and the empty-data visibility. Export fetches every matching
 * row with paging turned off and passes them to the Excel helper, and ViewBillInfo opens a detail
 * dialog for the selected row.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.DependencyInjection;
using Domain.Model;
using Domain.Shared;
using ObdaNo.Domain.Model;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using ObdaNo.Domain.Shared;
using ObdaNo.Domain.Shared.Extensions;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.BillInfos;
using ObdaNo.Shared.Views.BillInfos;
using Furion.Localization;
using Furion.UnifyResult;
using MiniExcelLibs;
using MiniExcelLibs.OpenXml;
using MiniExcelLibs.Utils;
using System.Net.Http;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Reporting.WinForms;
using QRCoder;
using Serilog.Events;
using Serilog;
using System.Windows.Media.Animation;
using CommunityToolkit.Mvvm.Messaging;
using WinWpf.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.QueryReport;
using WinWpf.Shared.Extensions;
using CommunityToolkit.Mvvm.Messaging.Messages;
using ObdaNo.Shared.Views;
using WinWpf.Shared.Controls;

namespace ObdaNo.Shared.ViewModels.QueryReport;
public partial class CheckInBillInfoViewModel : ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
{
    private readonly HttpClient httpClient;
    private readonly SysPowerServices sysPowerServices;
    /// <summary>
    /// Supplies the Items that Loaded copies into CalcPriceTypes, so that lookup needs no request.
    /// </summary>
    private readonly CalcPriceType calcPriceType;

    [ObservableProperty]
    private string roomName;

    [ObservableProperty]
    private ObservableCollection<BillInfoDto> billInfoDtos;

    [ObservableProperty]
    private BillInfoDto selectedRow;

    /// <summary>
    /// Starts Collapsed and becomes Visible only when QueryDataCallBack gets a page with no rows.
    /// </summary>
    [ObservableProperty]
    private Visibility emptyDataTemplateVisibility;

    [ObservableProperty]
    private ObservableCollection<CustomerType> customerTypes;

    [ObservableProperty]
    private ObservableCollection<PaperType> paperTypes;

    [ObservableProperty]
    private ObservableCollection<RoomType> roomTypes;

    [ObservableProperty]
    private ObservableCollection<SysType> calcPriceTypes;

    [ObservableProperty]
    private ObservableCollection<AreaInfo> areaInfos;
    public CheckInBillInfoViewModel(HttpClient httpClient, SysPowerServices sysPowerServices,
        CalcPriceType calcPriceType)
    {
        this.httpClient = httpClient;
        this.sysPowerServices = sysPowerServices;
        this.calcPriceType = calcPriceType;

        BillInfoDtos = new ObservableCollection<BillInfoDto>();
        EmptyDataTemplateVisibility = Visibility.Collapsed;
        CustomerTypes = new ObservableCollection<CustomerType>();
        PaperTypes = new ObservableCollection<PaperType>();
        RoomTypes = new ObservableCollection<RoomType>();
        CalcPriceTypes = new ObservableCollection<SysType>();
        AreaInfos = new ObservableCollection<AreaInfo>();
    }

    /// <summary>
    /// Succeeds only when GetPower(31) succeeds. On failure it shows the returned errors unless
    /// showError is false, then returns false.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var ret = await sysPowerServices.GetPower(31);
        if(ret.Succeeded)
        {
            return true;
        }
        if(showError)
        {
            await View.ShowError(ret.Errors);
        }
        return false;
    }

    public async override Task Loaded(object sender, EventArgs e)
    {
        if (!await HasPower())
        {
            // Without the permission, the lookups are never loaded and no query runs.
            View.ShowNoAccessPage();
            return;
        }
        var customerTypeRet = await httpClient.PostAsync<List<CustomerType>>("/Api/CustomerType/ReadAll");
        if (!customerTypeRet.Succeeded)
        {
            await View.ShowError(customerTypeRet.Errors);
            return;
        }
        // ClearAll before AddRange makes a second Loaded replace the lists rather than append to
        // them.
        CustomerTypes.ClearAll().AddRange(customerTypeRet.Data.ToArray());

        var paperTypeRet = await httpClient.PostAsync<List<PaperType>>("/Api/PaperType/ReadAll");
        if (!paperTypeRet.Succeeded)
        {
            // The first lookup failure is shown on View, while this and the later failures are
            // shown on View.ParentView.
            await View.ParentView.ShowError(paperTypeRet.Errors);
            return;
        }
        PaperTypes.ClearAll().AddRange(paperTypeRet.Data.ToArray());
        
        
        var roomTypeRet = await httpClient.PostAsync<List<RoomType>>("/Api/RoomType/ReadAll");
        if (!roomTypeRet.Succeeded)
        {
            await View.ParentView.ShowError(roomTypeRet.Errors);
            return;
        }
        RoomTypes.ClearAll().AddRange(roomTypeRet.Data.ToArray());

        // This list comes from the injected CalcPriceType, so this step cannot stop the load.
        CalcPriceTypes.ClearAll().AddRange(calcPriceType.Items.ToArray());

        var areaInfoRet = await httpClient.PostAsync<List<AreaInfo>>("/Api/AreaInfo/ReadAll");
        if (!areaInfoRet.Succeeded)
        {
            await View.ParentView.ShowError(areaInfoRet.Errors);
            return;
        }
        AreaInfos.ClearAll().AddRange(areaInfoRet.Data.ToArray());
        // Reached only when every lookup request succeeded.
        QueryData();
    }


    [ObservableProperty]
    private BillInfoQueryModel queryModel;

    [RelayCommand]
    public void QueryData()
    {
        // A new instance is assigned each time, so the change notification fires even when
        // RoomName has not changed.
        QueryModel = new BillInfoQueryModel()
        {
            RoomName = RoomName
        };
    }

    [RelayCommand]
    public void QueryDataCallBack(PagerDto<BillInfoDto> billInfoDtos)
    {
        // Zero rows, for example, gives Visible; one or more rows gives Collapsed.
        EmptyDataTemplateVisibility = billInfoDtos.Datas.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

        BillInfoDtos.ClearAll().AddRange(billInfoDtos.Datas.ToArray());
    }


    [RelayCommand]
    public async Task Export()
    {
        // The using declaration disposes the loading indicator when the method ends, including the
        // early return on error.
        using var loading = View.ShowLoading("Loading");
        // DisablePager asks for all matching rows in one response rather than a single page, so
        // the export is not limited to the rows on screen.
        var queryDto = new QueryDto<BillInfoQueryModel>(
            new()
            {
                RoomName = RoomName
            },
            new()
            {
                DisablePager = true
            });
        var resp = await httpClient.PostJsonAsync<QueryDto<BillInfoQueryModel>, PagerDto<BillInfoDto>>("/Api/BillInfo/GetCheckedInBillInfos", queryDto);
        if (!resp.Succeeded)
        {
            await View.ShowError(resp.Errors);
            return;
        }

        // Passes the view's QueryDataGrid together with the fetched rows, not the rows currently
        // shown in BillInfoDtos.
        await ExcelHelper.ExportExcelFromDataGridUseDatas(this,
            View.AS<CheckInBillInfoView>().QueryDataGrid, resp.Data.Datas);
    }

    [RelayCommand]
    public async Task ViewBillInfo()
    {
        // With no selected row, the command silently does nothing.
        if(SelectedRow == null)
        {
            return;
        }
        // A row with a blank BillNo shows a localized error instead of opening the dialog.
        if (SelectedRow.BillNo.IsNullOrWhiteSpace())
        {
            await View.ShowError(L.Text["没有入住记录"]);
            return;
        }
        // The dialog comes from the container, and BillNo and DefaultRoom are set on its view
        // model before ShowDialog.
        var dialog = Ioc.Default.GetRequiredService<CheckInInfoView>();
        var viewModel = dialog.ViewModel.AS<CheckInInfoViewModel>();
        viewModel.BillNo = SelectedRow.BillNo;
        viewModel.DefaultRoom = SelectedRow.RoomName;

        dialog.ShowDialog(View.ParentView, false);
    }
}
