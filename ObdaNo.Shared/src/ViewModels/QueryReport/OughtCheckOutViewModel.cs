/*
 * Lists bills due to check out within a look-ahead window, optionally filtered by employee, and
 * offers export, bill viewing and card-less check-out on a selected row. Loaded checks this
 * screen's right, then fills the employee, customer-type, paper-type and room-type lists from the
 * server one after another, and copies price-calculation types from the injected source. It ends
 * by calling QueryData. QueryData makes no request itself: it only publishes a new filter through
 * QueryModel. Rows reach the grid through QueryDataCallBack, which receives a page of results.
 * Each row action checks its own function right before it touches SelectedRow.
 */
using System.Collections.ObjectModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Model;
using Domain.Shared;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.BillInfos;
using ObdaNo.Shared.Views.BillInfos;
using ObdaNo.Shared.Views.QueryReport;
using Furion.Localization;
using System.Net.Http;
using System.Windows.Forms;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.DependencyInjection;
using ObdaNo.Domain.Model;
using Microsoft.Extensions.DependencyInjection;
using WinWpf.Shared.ViewModels.Base;
using UserControl = System.Windows.Controls.UserControl;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;

namespace ObdaNo.Shared.ViewModels.QueryReport;

public partial class OughtCheckOutViewModel : UserControlViewModelBase
{
    private readonly HttpClient _httpClient;
    private readonly SysPowerServices _sysPowerServices;
    private readonly CalcPriceType _calcPriceType;

    public OughtCheckOutViewModel(HttpClient httpClient,
        SysPowerServices sysPowerServices,
        CalcPriceType calcPriceType)
    {
        this._httpClient = httpClient;
        this._sysPowerServices = sysPowerServices;
        this._calcPriceType = calcPriceType;
    }

    [ObservableProperty] private ObservableCollection<Employees> _employees = [];
    [ObservableProperty] private Employees? _selectedEmployees;

    /// <summary>
    /// Look-ahead window in minutes. It can be null when the user clears it.
    /// </summary>
    private int? _aheadTime = 30; //默认30分钟

    public int? AheadTime
    {
        // A null window reads as 0, so QueryData and Export send 0 rather than null. The setter
        // still stores null as given.
        get => _aheadTime ?? 0;
        set => SetProperty(ref _aheadTime, value);
    }

    [ObservableProperty] private ObservableCollection<BillInfoDto> _billInfoDtos = [];

    [ObservableProperty] private BillInfoDto? _selectedRow;
    [ObservableProperty] private Visibility _emptyDataTemplateVisibility = Visibility.Collapsed;

    [ObservableProperty] private ObservableCollection<CustomerType> _customerTypes = [];
    [ObservableProperty] private ObservableCollection<PaperType> _paperTypes = [];
    [ObservableProperty] private ObservableCollection<RoomType> _roomTypes = [];

    [ObservableProperty] private ObservableCollection<SysType>
        _calcPriceTypes = [];

    /// <summary>
    /// Asks for the right to a function id, using 66 when none is passed; that is the id Loaded
    /// uses to gate the whole screen. On failure it shows the errors unless showError is false,
    /// then returns false.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true, int? funcID = null)
    {
        var resultDto =
            await _sysPowerServices.GetPower(funcID ?? 66, "");

        if (resultDto.Succeeded)
        {
            return true;
        }
        else
        {
            if (showError)
            {
                await View.ShowError(resultDto.Errors!);
            }

            return false;
        }
    }

    public override async Task Loaded(object sender, EventArgs e)
    {
        // Without the screen's right, the no-access page takes over and none of the lists are
        // loaded.
        if (!await HasPower(true))
        {
            View.ShowNoAccessPage(); //此界面没有权限
            return;
        }

        var httpRequestHelper = _httpClient;
        var employeesDto = await httpRequestHelper.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");
        if (!employeesDto.Succeeded)
        {
            await View.ShowError(employeesDto.Errors!);
            return;
        }

        // Puts an "all" entry with EmpID "-1" ahead of the server list. Picking it sends "-1" as
        // EmpID, while having no selection sends null.
        Employees.ClearAll()
            .AddItem(new Employees() { EmpID = "-1", EmpName = L.Text["全部"] })
            .AddRange(employeesDto.Data!.ToArray());

        // Each request runs only if the one before it succeeded. A failure leaves the later lists
        // as they were and skips the first query.
        var customerDto = await httpRequestHelper.PostAsync<List<CustomerType>>("/Api/CustomerType/ReadAll");

        if (!customerDto.Succeeded)
        {
            await View.ShowError(customerDto.Errors!);
            return;
        }

        CustomerTypes.ClearAll()
            .AddRange(customerDto.Data.ToArray());

        var paperTypeDto = await httpRequestHelper.PostAsync<List<PaperType>>("/Api/PaperType/ReadAll");

        if (!paperTypeDto.Succeeded)
        {
            // Errors for paper and room types go to ParentView, not View.
            await View.ParentView.ShowError(paperTypeDto.Errors!);
            return;
        }

        PaperTypes.ClearAll()
            .AddRange(paperTypeDto.Data.ToArray());

        var roomTypeDto = await httpRequestHelper.PostAsync<List<RoomType>>("/Api/RoomType/ReadAll");

        if (!roomTypeDto.Succeeded)
        {
            await View.ParentView.ShowError(roomTypeDto.Errors!);
            return;
        }

        RoomTypes.ClearAll()
            .AddRange(roomTypeDto.Data.ToArray());

        CalcPriceTypes.ClearAll()
            .AddRange(_calcPriceType.Items.ToArray());

        QueryData();
    }

    [ObservableProperty] private BillInfoQueryModel _queryModel;

    [RelayCommand]
    public void QueryData()
    {
        // Builds the filter from the current employee and AheadTime, for example EmpID "-1" with
        // AheadTime 30.
        QueryModel = new BillInfoQueryModel()
        {
            EmpID = SelectedEmployees?.EmpID,
            AheadTime = AheadTime
        };
    }

    [RelayCommand]
    public void QueryDataCallBack(PagerDto<BillInfoDto> billInfoDtos)
    {
        // With zero rows the empty-data template shows. The list is cleared before refilling, so
        // rows from the earlier query do not linger.
        EmptyDataTemplateVisibility = billInfoDtos.Datas.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        BillInfoDtos.ClearAll().AddRange(billInfoDtos.Datas.ToArray());
    }

    [RelayCommand]
    public async Task Export()
    {
        // Disposing closes the loading indicator on every exit, including the early return after
        // an error.
        using var loading = View.ShowLoading();
        // Uses the same filter as QueryData but disables the pager, so the request covers all
        // matching rows rather than one page.
        var queryDto = new QueryDto<BillInfoQueryModel>(new BillInfoQueryModel()
        {
            EmpID = SelectedEmployees?.EmpID,
            AheadTime = AheadTime
        }, new PaginationModel()
        {
            DisablePager = true
        });
        var httpRequestHelper = _httpClient;
        var billInfoDtos = await httpRequestHelper.PostJsonAsync<QueryDto<BillInfoQueryModel>, PagerDto<BillInfoDto>>(
            "/Api/BillInfo/GetPlanCheckOutBillInfos",
            queryDto);

        if (!billInfoDtos.Succeeded)
        {
            await View.ShowError(billInfoDtos.Errors!);
            return;
        }

        // Column layout comes from the view's QueryDataGrid, while the rows come from this unpaged
        // result, not from BillInfoDtos.
        await ExcelHelper.ExportExcelFromDataGridUseDatas(this,
            View.AS<OughtCheckOutView>().QueryDataGrid,
            billInfoDtos.Data.Datas);
    }

    [RelayCommand]
    public async Task ViewBillInfo()
    {
        if (SelectedRow is null)
        {
            return;
        }

        // Opening a bill needs function 53. A denied right shows its error and stops.
        if (!await HasPower(funcID: 53))
        {
            return;
        }

        // A row without a bill number has no check-in record to open.
        if (SelectedRow.BillNo.IsNullOrWhiteSpace())
        {
            await View.ShowError($"没有入住单记录");
            return;
        }

        // BillNo and DefaultRoom are set on the resolved view's model before the dialog is shown
        // modally over ParentView.
        var checkInInfoView = Ioc.Default.GetRequiredService<CheckInInfoView>();
        var viewModel = checkInInfoView.ViewModel.AS<CheckInInfoViewModel>();
        viewModel.BillNo = SelectedRow.BillNo;
        viewModel.DefaultRoom = SelectedRow.RoomName;

        checkInInfoView.ShowDialog((Window)View.ParentView);
    }

    [RelayCommand]
    public async Task WithOutCardCheckOut()
    {
        if (SelectedRow is null)
        {
            return;
        }

        // Card-less check-out needs function 13.
        if (!await HasPower(funcID: 13))
        {
            return;
        }

        if (SelectedRow.BillNo.IsNullOrWhiteSpace())
        {
            await View.ShowError($"没有入住单记录");
            return;
        }

        // Anything other than Yes cancels.
        if (await View.ShowConfirm(L.Text["真的要无卡退房吗？"]) != DialogResult.Yes)
        {
            return;
        }

        // Identifies the room by building, layer, room and sub-room codes, sent as an actual bill
        // rather than a planned order.
        var customerCheckOutDto = new BillRoomDto()
        {
            BillNo = SelectedRow.BillNo,
            BuildingCode = SelectedRow.BuildingCode,
            LayerCode = SelectedRow.LayerCode,
            RoomCode = SelectedRow.RoomCode,
            SubRoomCode = SelectedRow.SubRoomCode,
            IsPlanOrder = false
        };

        var httpRequestHelper = _httpClient;
        var existsData = await
            httpRequestHelper.PostJsonAsync<BillRoomDto, bool>("/Api/MakeCardRecord/CheckOutBillRoomWithOutCard",
                customerCheckOutDto);

        // Only Succeeded is checked; the returned bool is not read.
        if (!existsData.Succeeded)
        {
            await View.ShowError(existsData.Errors!);
            return;
        }

        // Re-publishes the current filter so the list can be refreshed after the check-out.
        QueryData();
        await View.ShowInfo("无卡退房成功");
    }
}
