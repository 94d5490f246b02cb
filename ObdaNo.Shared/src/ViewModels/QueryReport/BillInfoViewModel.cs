/*
 * Drives a bill-information query screen: it fills filter lists (buildings, layers, room statuses,
 * employees, plus customer, paper, room, price and area types), turns the chosen filters into a
 * BillInfoQueryModel, shows the page of BillInfoDto rows handed back to QueryDataCallBack, exports
 * the full result to Excel, and opens the check-in detail for a selected row. Loaded must run
 * first: it checks permission, then loads every list in order and stops at the first failed
 * request. The four "today/tomorrow" flags share QueryModel with QueryData. Each flag's change
 * handler rewrites the dates, titles and filters before building a new query.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Domain.Model;
using Domain.Shared;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Extensions;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.BillInfos;
using ObdaNo.Shared.Views;
using ObdaNo.Shared.Views.BillInfos;
using ObdaNo.Shared.Views.QueryReport;
using Furion.Localization;
using Furion.UnifyResult;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Loading = WinWpf.Shared.Controls.Loading;

namespace ObdaNo.Shared.ViewModels.QueryReport;

public partial class BillInfoViewModel(HttpClient httpClient, SysPowerServices sysPowerServices, CalcPriceType calcPriceType, BillRoomStatus billRoomStatus) : ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
{
    /// <summary>
    ///     账单房间状态数据源
    /// </summary>
    private readonly BillRoomStatus billRoomStatusSource = billRoomStatus;

    /// <summary>
    ///     标题隐藏状态
    /// </summary>
    [ObservableProperty]
    private Visibility titleVisibility = Visibility.Hidden;

    /// <summary>
    ///     异步查询建筑
    /// </summary>
    /// <returns></returns>
    public async Task ReadBuilding()
    {
        // The "All" entry (Id -1, empty code) is added before the request, so if the request fails
        // the list still holds just that one entry.
        Buildings.ClearAll().Add(new Building { Id = -1, BuildingCode = "", BuildingName = L.Text["全部"] });
        // PostAsync returns a result wrapper. Success is checked before Data is read, which is why
        // the null-forgiving Data! below is only reached on success.
        var result = await httpClient.PostAsync<List<Building>>("/Api/Building/ReadAll");
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors);
        }
        else
        {
            // The spread copies the server list into an array so AddRange appends all buildings
            // after the "All" entry.
            Buildings.AddRange([.. result.Data!]);
        }
    }

    /// <summary>
    ///     区域管理下的所有数据结构
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<Building> buildings = [];


    /// <summary>
    ///     选择建筑
    /// </summary>
    [ObservableProperty]
    private Building? selectedBuilding = null;

    /// <summary>
    ///     某个值发生变化
    /// </summary>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    async partial void OnSelectedBuildingChanged(Building? oldValue, Building? newValue)
    {
        // The handler is async void, so any exception left uncaught would be raised on the UI
        // synchronization context; the catch turns it into an error message instead.
        try
        {
            // Clearing the selection leaves the previous layer list as it is rather than reloading
            // it.
            if (newValue is null)
                return;
            await ReadBuildingLayer();
        }
        catch (Exception ec)
        {
            await View.ShowError(ec.Message);
        }
    }

    /// <summary>
    ///     异步查询层
    /// </summary>
    public async Task ReadBuildingLayer()
    {
        // The layer list is rebuilt from scratch on every call and always starts with an "All"
        // entry whose LayerCode is empty.
        BuildingLayers.ClearAll().Add(new BuildingLayer { Id = -1, LayerCode = "", LayerName = L.Text["全部"] });
        // Choosing the "All" building (empty BuildingCode) or no building sends no request, so
        // only the "All" layer is left. Example: picking "All" gives BuildingLayers = ["All"].
        if (SelectedBuilding != null && SelectedBuilding!.BuildingCode.IsNotNullOrEmpty())
        {
            // The whole selected Building object is posted as JSON, not just its code.
            var result =
                await httpClient.PostJsonAsync<Building, List<BuildingLayer>>("/Api/BuildingLayer/GetLayerList",
                    SelectedBuilding);
            if (!result.Succeeded)
            {
                await View.ShowError(result.Errors);
            }
            else
            {
                BuildingLayers.AddRange([.. result.Data!]);
            }
        }
    }

    /// <summary>
    ///     层管理下的所有数据结构
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<BuildingLayer> buildingLayers = [];


    /// <summary>
    ///     选择层
    /// </summary>
    [ObservableProperty]
    private BuildingLayer? selectedBuildingLayer = null;

    /// <summary>
    ///     房间名称
    /// </summary>
    [ObservableProperty]
    private string? roomName;

    /// <summary>
    ///     账单房间状态
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<SysType> billRoomStatus = [];

    /// <summary>
    ///     选择账单房间状态
    /// </summary>
    [ObservableProperty]
    private SysType? selectedBillRoomStatus = null;

    /// <summary>
    ///     员工管理下的所有数据结构
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<Employees> employees = [];

    /// <summary>
    ///     选择员工
    /// </summary>
    [ObservableProperty]
    private Employees? selectedEmployees = null;

    /// <summary>
    ///     住客姓名
    /// </summary>
    [ObservableProperty]
    private string? guestName;

    /// <summary>
    ///     时间开始
    /// </summary>
    [ObservableProperty]
    private DateTime? startDate;

    /// <summary>
    /// Caption for the start-date picker. QueryData and the flag handlers switch it between
    /// check-in, check-out and planned check-out wording.
    /// </summary>
    [ObservableProperty]
    private string? startDateTitle;

    /// <summary>
    ///     时间截止
    /// </summary>
    [ObservableProperty]
    private DateTime? endDate;

    /// <summary>
    /// Caption for the end-date picker, switched together with StartDateTitle.
    /// </summary>
    [ObservableProperty]
    private string? endDateTitle;

    /// <summary>
    ///     入住今天
    /// </summary>
    [ObservableProperty]
    private bool checkInToday = false;

    /// <summary>
    ///     退房今天
    /// </summary>
    [ObservableProperty]
    private bool checkOutToday = false;

    /// <summary>
    ///     预离开今天
    /// </summary>
    [ObservableProperty]
    private bool planCheckOutToday = false;

    /// <summary>
    ///     预离开明天
    /// </summary>
    [ObservableProperty]
    private bool planCheckOutTomorrow = false;

    /// <summary>
    ///     账单信息集合
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<BillInfoDto> billInfoDtos = [];

    /// <summary>
    ///     选中的行数据
    /// </summary>
    [ObservableProperty]
    private BillInfoDto? selectedRow = null;

    /// <summary>
    ///  空数据DataTemplate 显示
    /// </summary>
    [ObservableProperty]
    private Visibility emptyDataTemplateVisibility = Visibility.Hidden;

    /// <summary>
    ///     客户类型
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<CustomerType> customerTypes = [];

    /// <summary>
    ///     证件类型
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<PaperType> paperTypes = [];

    /// <summary>
    ///     房间类型
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<RoomType> roomTypes = [];

    /// <summary>
    ///     房费类型
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<SysType> calcPriceTypes = [];

    /// <summary>
    ///     区域
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<AreaInfo> areaInfos = [];

    /// <summary>
    ///     判断是否有这个主菜单的权限
    /// </summary>
    /// <returns></returns>
    private async Task<bool> HasPower(bool showError = true)
    {
        // The permission check is delegated to SysPowerServices with a fixed menu number. Any
        // unsuccessful result counts as no access.
        var queryResult = await sysPowerServices.GetPower(34);
        if (queryResult.Succeeded) return true;
        // Callers can pass false to check access without showing the returned errors.
        if (showError) await View.ShowError(queryResult.Errors);
        return false;
    }

    /// <summary>
    ///     窗体加载处理程序
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public override async Task Loaded(object sender, EventArgs e)
    {
        // The title is only shown when the view's Tag reads exactly "Visible". Any other Tag
        // leaves it Hidden.
        if (View.Tag?.ToString() == "Visible")
            TitleVisibility = Visibility.Visible;
        // 如果没权限
        if (!await HasPower())
        {
            // Without permission no list is loaded and QueryData is never called, so no query
            // model is ever produced.
            View.ShowNoAccessPage();
            return;
        }
        await ReadBuilding();
        // Runs right after the buildings load. If no building is selected yet, this only fills the
        // layer list with its "All" entry.
        await ReadBuildingLayer();
        // The status "All" entry uses TypeCode -1. Selecting it sends Status = -1, whereas a null
        // selection sends no status.
        BillRoomStatus.ClearAll().AddItem(new SysType { TypeCode = -1, TypeName = L.Text["全部"] })
            .AddRange([.. billRoomStatusSource.Items]);
        // 获取所有员工信息加入缓存
        var employeeResult = await httpClient.PostAsync<List<Employees>>($"/Api/Employees/ReadAll/{1}");
        // Each failed request below returns at once, leaving every later list empty and skipping
        // the first QueryData.
        if (!employeeResult.Succeeded)
        {
            await View.ShowError(employeeResult.Errors);
            return;
        }
        else
        {
            // The employee "All" entry uses EmpID "-1" as a string, which is passed on unchanged
            // as the EmpID filter.
            Employees.ClearAll().AddItem(new Employees { EmpID = "-1", EmpName = L.Text["全部"] })
                .AddRange([.. employeeResult.Data]);
        }

        // 获取所有客户类型信息加入缓存
        var customerTypeResult = await httpClient.PostAsync<List<CustomerType>>($"/Api/CustomerType/ReadAll");
        if (!customerTypeResult.Succeeded)
        {
            await View.ShowError(customerTypeResult.Errors);
            return;
        }
        else
        {
            CustomerTypes.ClearAll().AddRange([.. customerTypeResult.Data]);
        }

        // 获取所有证件类型信息加入缓存
        var paperTypeResult = await httpClient.PostAsync<List<PaperType>>($"/Api/PaperType/ReadAll");
        if (!paperTypeResult.Succeeded)
        {
            await View.ParentView.ShowError(paperTypeResult.Errors);
            return;
        }
        else
        {
            PaperTypes.ClearAll().AddRange([.. paperTypeResult.Data]);
        }

        // 获取所有房间类型信息加入缓存
        var roomTypeResult = await httpClient.PostAsync<List<RoomType>>($"/Api/RoomType/ReadAll");
        if (!roomTypeResult.Succeeded)
        {
            await View.ParentView.ShowError(roomTypeResult.Errors);
            return;
        }
        else
        {
            RoomTypes.ClearAll().AddRange([.. roomTypeResult.Data]);
        }

        // Price types come from the injected calcPriceType items with no request, so this step
        // cannot fail the load.
        CalcPriceTypes.ClearAll().AddRange([.. calcPriceType.Items]);

        // 获取所有区域类型信息加入缓存
        var areaInfosResult = await httpClient.PostAsync<List<AreaInfo>>("/Api/AreaInfo/ReadAll");
        if (!areaInfosResult.Succeeded)
        {
            await View.ParentView.ShowError(areaInfosResult.Errors);
            return;
        }
        else
        {
            AreaInfos.ClearAll().AddRange([.. areaInfosResult.Data]);
        }

        // The first query is issued only after every list has loaded successfully.
        QueryData();
    }

    /// <summary>
    ///     查询模型数据
    /// </summary>
    [ObservableProperty]
    private BillInfoQueryModel queryModel = null!;

    [RelayCommand]
    public void QueryData()
    {
        // The chained assignment clears all four quick-filter flags. Their change handlers act
        // only on true, so this alone changes no dates. It also lets a flag fire again the next
        // time it is ticked.
        PlanCheckOutToday = PlanCheckOutTomorrow = CheckOutToday = CheckInToday = false;
        StartDateTitle = L.Text["入住开始时间"];
        EndDateTitle = L.Text["入住结束时间"];
        // This method sends nothing to the server itself; it only replaces QueryModel with a fresh
        // object built from the current filters, always in check-in time mode.
        QueryModel = new BillInfoQueryModel
        {
            BuildingCode = SelectedBuilding?.BuildingCode,
            LayerCode = SelectedBuildingLayer?.LayerCode,
            RoomName = RoomName,
            Status = SelectedBillRoomStatus?.TypeCode,
            EmpID = SelectedEmployees?.EmpID,
            GuestName = GuestName,
            StartDate = StartDate,
            EndDate = EndDate,
            TimeMode = "CheckIn"
        };
    }

    /// <summary>
    ///    查询列表
    /// </summary>
    /// <param name="billInfoDtos"></param>
    [RelayCommand]
    public void QueryDataCallBack(PagerDto<BillInfoDto> billInfoDtos)
    {
        // The empty-data template appears only when the returned page has zero rows.
        EmptyDataTemplateVisibility = billInfoDtos.Datas.Count == 0 ? Visibility.Visible : Visibility.Hidden;
        // The grid is replaced, not appended to, so it shows exactly the rows of the last page
        // received.
        BillInfoDtos.ClearAll().AddRange([.. billInfoDtos.Datas]);
    }

    /// <summary>
    ///     导出
    /// </summary>
    [RelayCommand]
    public async Task Export()
    {
        // The loading indicator is disposed when the block exits, so it also closes if the request
        // or export throws.
        using (View.ShowLoading("Loading"))
        {
            // Later checks overwrite earlier ones, so when several flags are set the last matching
            // one wins. Example: CheckOutToday and PlanCheckOutTomorrow both true gives
            // "PlanCheckOut". With no flag set, the default is "CheckIn".
            var timeMode = "CheckIn";
            if (CheckInToday) timeMode = "CheckIn";
            if (CheckOutToday) timeMode = "CheckOut";
            if (PlanCheckOutToday) timeMode = "PlanCheckOut";
            if (PlanCheckOutTomorrow) timeMode = "PlanCheckOut";

            // The query is rebuilt from the current fields rather than reusing QueryModel, with
            // paging disabled so the export covers all matching rows, not one page.
            var billQueryDto = new QueryDto<BillInfoQueryModel>(
                new BillInfoQueryModel
                {
                    BuildingCode = SelectedBuilding?.BuildingCode,
                    LayerCode = SelectedBuildingLayer?.LayerCode,
                    RoomName = RoomName,
                    Status = SelectedBillRoomStatus?.TypeCode,
                    EmpID = SelectedEmployees?.EmpID,
                    GuestName = GuestName,
                    StartDate = StartDate,
                    EndDate = EndDate,
                    TimeMode = timeMode
                }, new PaginationModel
                {
                    DisablePager = true
                }
            );

            var result =
                await httpClient.PostJsonAsync<QueryDto<BillInfoQueryModel>, PagerDto<BillInfoDto>>(
                    "/Api/BillInfo/GetBillInfos", billQueryDto);

            if (!result.Succeeded)
            {
                await View.ShowError(result.Errors);
            }
            else
            {
                // The Excel layout comes from the columns of QueryDataGrid, so this only works
                // while View is a BillInfoView.
                await ExcelHelper.ExportExcelFromDataGridUseDatas(this, View.AS<BillInfoView>().QueryDataGrid,
                    result.Data.Datas);
            }
        }
    }


    /// <summary>
    ///     查看账单
    /// </summary>
    [RelayCommand]
    public async Task ViewBillInfo()
    {
        // Does nothing when no row is selected. A row with a blank BillNo gets an error message
        // instead of a dialog.
        if (SelectedRow == null) return;
        if (SelectedRow.BillNo.IsNullOrWhiteSpace())
        {
            await View.ShowError(L.Text["没有入住记录"]);
            return;
        }
        // A new view is resolved from the container on each call, and its view model is set up
        // before the dialog opens so the bill number and room are already in place when it shows.
        var paymentDetailView = Ioc.Default.GetRequiredService<CheckInInfoView>();
        var paymentDetailViewModel = paymentDetailView.ViewModel.AS<CheckInInfoViewModel>();
        paymentDetailViewModel.BillNo = SelectedRow.BillNo;
        paymentDetailViewModel.DefaultRoom = SelectedRow.RoomName;
        paymentDetailView.ShowDialog(View.ParentView);
    }

    /// <summary>
    ///     选择变化
    /// </summary>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    partial void OnCheckInTodayChanged(bool oldValue, bool newValue)
    {
        // Only ticking the flag acts. Unticking leaves the dates and filters as they are, and the
        // other flags are not cleared.
        if (newValue)
        {
            // Both dates become today at midnight, giving a one-day check-in range.
            EndDate = StartDate = DateTime.Now.Date;
            StartDateTitle = L.Text["入住开始时间"];
            EndDateTitle = L.Text["入住结束时间"];
            RoomName = "";
            // The status filter is set to null, not to the "All" entry, so the new query carries
            // no status at all.
            SelectedBillRoomStatus = null;
            QueryModel = new BillInfoQueryModel
            {
                BuildingCode = SelectedBuilding?.BuildingCode,
                LayerCode = SelectedBuildingLayer?.LayerCode,
                RoomName = RoomName,
                Status = SelectedBillRoomStatus?.TypeCode,
                EmpID = SelectedEmployees?.EmpID,
                GuestName = GuestName,
                StartDate = StartDate,
                EndDate = EndDate,
                TimeMode = "CheckIn"
            };
        }
    }

    /// <summary>
    ///     选择变化
    /// </summary>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    partial void OnCheckOutTodayChanged(bool oldValue, bool newValue)
    {
        // Same pattern as the check-in flag, with the date captions and time mode switched to
        // check-out.
        if (newValue)
        {
            EndDate = StartDate = DateTime.Now.Date;
            StartDateTitle = L.Text["退房开始时间"];
            EndDateTitle = L.Text["退房结束时间"];
            RoomName = "";
            SelectedBillRoomStatus = null;
            QueryModel = new BillInfoQueryModel
            {
                BuildingCode = SelectedBuilding?.BuildingCode,
                LayerCode = SelectedBuildingLayer?.LayerCode,
                RoomName = RoomName,
                Status = SelectedBillRoomStatus?.TypeCode,
                EmpID = SelectedEmployees?.EmpID,
                GuestName = GuestName,
                StartDate = StartDate,
                EndDate = EndDate,
                TimeMode = "CheckOut"
            };
        }
    }

    /// <summary>
    ///     选择变化
    /// </summary>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    partial void OnPlanCheckOutTodayChanged(bool oldValue, bool newValue)
    {
        // Same single-day range as the other today flags, but it queries the planned check-out
        // time ("PlanCheckOut").
        if (newValue)
        {
            EndDate = StartDate = DateTime.Now.Date;
            StartDateTitle = L.Text["预离开始时间"];
            EndDateTitle = L.Text["预离结束时间"];
            RoomName = "";
            SelectedBillRoomStatus = null;
            QueryModel = new BillInfoQueryModel
            {
                BuildingCode = SelectedBuilding?.BuildingCode,
                LayerCode = SelectedBuildingLayer?.LayerCode,
                RoomName = RoomName,
                Status = SelectedBillRoomStatus?.TypeCode,
                EmpID = SelectedEmployees?.EmpID,
                GuestName = GuestName,
                StartDate = StartDate,
                EndDate = EndDate,
                TimeMode = "PlanCheckOut"
            };
        }
    }

    /// <summary>
    ///     选择变化
    /// </summary>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    partial void OnPlanCheckOutTomorrowChanged(bool oldValue, bool newValue)
    {
        // Ticking again while the flag is already true fires no change, so the dates are not
        // refreshed until the flag has been cleared, for example by QueryData.
        if (newValue)
        {
            // Both dates are set to tomorrow at midnight. Example: at 23:30 on a given day, Start
            // and End both become midnight of the next day.
            EndDate = StartDate = DateTime.Now.Date.AddDays(1);
            StartDateTitle = L.Text["预离开始时间"];
            EndDateTitle = L.Text["预离结束时间"];
            RoomName = "";
            SelectedBillRoomStatus = null;
            QueryModel = new BillInfoQueryModel
            {
                BuildingCode = SelectedBuilding?.BuildingCode,
                LayerCode = SelectedBuildingLayer?.LayerCode,
                RoomName = RoomName,
                Status = SelectedBillRoomStatus?.TypeCode,
                EmpID = SelectedEmployees?.EmpID,
                GuestName = GuestName,
                StartDate = StartDate,
                EndDate = EndDate,
                TimeMode = "PlanCheckOut"
            };
        }
    }
}
