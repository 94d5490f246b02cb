/*
 * Drives a report screen that lists bills checked out without a card and exports them to Excel. On
 * load it checks permission 33 through the power service. It then fills the employee, customer
 * type, paper type and room type lists from the server, and fills the price-calculation types from
 * the injected CalcPriceType, stopping at the first failed request. QueryData publishes a new
 * filter, built from the selected employee and date range, through QueryModel. QueryDataCallBack
 * takes a page of results and refills the grid rows. Export sends the same filter fields unpaged
 * and writes the returned rows out using the view's grid.
 */
using CommunityToolkit.Mvvm.Input;
using System.Net.Http;
using System.Windows;
using Domain.Shared;
using Furion.UnifyResult;
using System.Collections.ObjectModel;
using ObdaNo.Domain.Model.Entities;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using ObdaNo.Domain.Model.Models.QueryReports;
using ObdaNo.Shared.Services;
using ObdaNo.Domain.Shared;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Dtos;
using Furion.Localization;
using Z.ExtensionMethods.VB;
using Domain.Model;
using System.Threading.Tasks;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Helper;

namespace ObdaNo.Shared.ViewModels.QueryReport;

public partial class WithoutCardCheckOutViewModel : UserControlViewModelBase
{
    #region 私有变量

    private readonly HttpClient _httpClient;
    private readonly SysPowerServices _sysPowerServices;
    private readonly CalcPriceType _calcPriceType;

    #endregion

    #region 构造

    /// <summary>
    /// The date range defaults to the month ending today, both ends at midnight. For example, if
    /// today is the 31st and the previous month has 30 days, AddMonths(-1) clamps the start to the
    /// 30th of that month.
    /// </summary>
    public WithoutCardCheckOutViewModel(HttpClient httpClient, SysPowerServices sysPowerServices, CalcPriceType calcPriceType)
    {
        _httpClient = httpClient;
        _sysPowerServices = sysPowerServices;
        _calcPriceType = calcPriceType;

        _employees = new ();
        _startDate = DateTime.Now.Date.AddMonths(-1);
        _endDate = DateTime.Now.Date;

        _billInfoDtos = new ();
        // The empty-data template stays hidden until a callback reports a page with zero rows.
        _emptyDataTemplateVisibility = Visibility.Collapsed;
        _customerTypes = new ();
        _paperTypes = new ();
        _roomTypes = new ();
        _calcPriceTypes = new ();
    }

    #endregion

    #region 属性

    [ObservableProperty]
    private ObservableCollection<Employees> _employees;

    [ObservableProperty]
    private Employees? _selectedEmployees;

    [ObservableProperty]
    private DateTime? _startDate;

    [ObservableProperty]
    private DateTime? _endDate;

    [ObservableProperty]
    private ObservableCollection<BillInfoDto> _billInfoDtos;

    [ObservableProperty]
    private Visibility _emptyDataTemplateVisibility;

    [ObservableProperty]
    private ObservableCollection<CustomerType> _customerTypes;

    [ObservableProperty]
    private ObservableCollection<PaperType> _paperTypes;

    [ObservableProperty]
    private ObservableCollection<RoomType> _roomTypes;

    [ObservableProperty]
    private ObservableCollection<SysType> _calcPriceTypes;

    #endregion

    #region 重载方法

    /// <summary>
    /// 是否有权限
    /// </summary>
    /// <returns></returns>
    private async Task<bool> HasPower(bool showError = true)
    {
        // Only Succeeded is checked. On failure the errors are shown unless showError is false,
        // and the caller gets false either way.
        var result = await _sysPowerServices.GetPower(33, "");
        if (result.Succeeded) return true;

        if (showError) await View.ShowError(result.Errors);
        return false;
    }

    public override async Task Loaded(object sender, EventArgs e)
    {
        //是否有权限
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
            return;
        }

        // Each list load below returns on failure, so a failed request leaves every later list
        // unfilled and skips the initial query.
        var employees = await _httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");
        if (!employees.Succeeded)
        {
            await View.ShowError(employees.Errors);
            return;
        }
        // Each chained step returns the collection, so the reset, the "all" entry and the server
        // rows run in sequence. Picking "all" puts EmpID "-1" into the filter, while having no
        // selection puts null.
        Employees.ClearAll().AddItem(new Employees { EmpID = "-1", EmpName = L.Text["全部"] }).AddRange(employees.Data.ToArray());

        var customerTypesResult = await _httpClient.PostAsync<List<CustomerType>>("/Api/CustomerType/ReadAll");
        if (!customerTypesResult.Succeeded)
        {
            await View.ShowError(customerTypesResult.Errors);
            return;
        }
        CustomerTypes.ClearAll().AddRange(customerTypesResult.Data.ToArray());

        var paperTypesResult = await _httpClient.PostAsync<List<PaperType>>("/Api/PaperType/ReadAll");
        if (!paperTypesResult.Succeeded)
        {
            await View.ParentView.ShowError(paperTypesResult.Errors);
            return;
        }
        PaperTypes.ClearAll().AddRange(paperTypesResult.Data.ToArray());

        var roomTypesResult = await _httpClient.PostAsync<List<RoomType>>("/Api/RoomType/ReadAll");
        if (!roomTypesResult.Succeeded)
        {
            await View.ParentView.ShowError(roomTypesResult.Errors);
            return;
        }
        RoomTypes.ClearAll().AddRange(roomTypesResult.Data.ToArray());

        // These items are not fetched from the server. They come from the injected CalcPriceType.
        CalcPriceTypes.ClearAll().AddRange(_calcPriceType.Items.ToArray());

        // This runs last, so the first query uses the default date range and only happens once
        // every list has loaded.
        QueryData();
    }
    #endregion

    #region 属性
    /// <summary>
    /// 查询模型
    /// </summary>
    [ObservableProperty]
    private BillInfoQueryModel _queryModel;
    #endregion

    #region 命令
    /// <summary>
    /// 查询数据
    /// </summary>
    [RelayCommand]
    public void QueryData()
    {
        // No request is sent here. The filter is only exposed by assigning it to QueryModel.
        QueryModel = new BillInfoQueryModel
        {
            EmpID = SelectedEmployees?.EmpID,
            StartDate = StartDate,
            EndDate = EndDate
        };
    }

    /// <summary>
    /// 查询数据回调
    /// </summary>
    /// <param name="billInfoDtos"></param>
    [RelayCommand]
    public void QueryDataCallBack(PagerDto<BillInfoDto> billInfoDtos)
    {
        // For example, zero rows makes the template Visible and clears the grid, while five rows
        // hides the template and shows those five rows.
        EmptyDataTemplateVisibility = billInfoDtos.Datas.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        BillInfoDtos.ClearAll().AddRange(billInfoDtos.Datas.ToArray());
    }

    /// <summary>
    /// 导出
    /// </summary>
    [RelayCommand]
    public async Task Export()
    {
        // Disposing the loading indicator at method exit removes it on every path, including the
        // early return after an error.
        using var loading = View.ShowLoading();

        // DisablePager asks the server for every matching row instead of a single page, so the
        // export covers the whole filtered range.
        var queryModel = new QueryDto<BillInfoQueryModel>(new BillInfoQueryModel
        {
            EmpID = SelectedEmployees?.EmpID,
            StartDate = StartDate,
            EndDate = EndDate
        }, new PaginationModel
        {
            DisablePager = true
        });

        var dataItems = await _httpClient.PostJsonAsync<QueryDto<BillInfoQueryModel>, PagerDto<BillInfoDto>>("/Api/BillInfo/GetWithOutCardCheckOutBillInfos", queryModel);
        if (!dataItems.Succeeded)
        {
            await View.ShowError(dataItems.Errors);
            return;
        }

        // Column layout comes from QueryDataGrid, which requires View to be a
        // WithoutCardCheckOutView.
        await ExcelHelper.ExportExcelFromDataGridUseDatas(this, View.AS<Views.QueryReport.WithoutCardCheckOutView>().QueryDataGrid, dataItems.Data.Datas);
    }
    #endregion
}
