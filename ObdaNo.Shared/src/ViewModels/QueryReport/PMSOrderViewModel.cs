/*
 * Shows orders in a grid, filtered by order status. Loaded fills the status choices and calls
 * QueryData, which only replaces QueryModel with a new filter. QueryDataCallBack takes a page of
 * results and refreshes the rows and the empty-data hint. Export sends the same filter to the
 * server with paging turned off and writes every returned row to Excel.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Model;
using Domain.Shared;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.ViewModels.Base;
using Furion.Localization;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Windows;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.QueryReport;

/// <summary>
/// 在住订单
/// </summary>
/// <param name="httpClient"></param>
/// <param name="pmsOrderStatus"></param>
public partial class PMSOrderViewModel(
    HttpClient httpClient,
    PMSOrderStatus pmsOrderStatus
    ) : UserControlViewModelBase
{
    /// <summary>
    /// Used only by Export.
    /// </summary>
    private readonly HttpClient httpClient = httpClient;
    /// <summary>
    /// Supplies the status choices copied into PMSOrderStatus on each Loaded call; its name differs
    /// from the generated property only by letter case.
    /// </summary>
    PMSOrderStatus pmsOrderStatus = pmsOrderStatus;

    /// <summary>
    /// 订单状态
    /// </summary>
    [ObservableProperty]
    public ObservableCollection<SysType> pMSOrderStatus = [];

    /// <summary>
    /// 选中的订单状态
    /// </summary>
    [ObservableProperty]
    public SysType selectedPMSOrderStatus;

    /// <summary>
    /// 订单信息
    /// </summary>
    [ObservableProperty]
    public ObservableCollection<NeedForIssueCard> needForIssueCards = [];

    /// <summary>
    /// DataGrid 空数据提示
    /// </summary>
    [ObservableProperty]
    public Visibility emptyDataTemplateVisibility = Visibility.Collapsed;

    public override Task Loaded(object sender, EventArgs e)
    {
        // ClearAll runs first so that repeated Loaded calls do not duplicate entries. The -1 "all"
        // entry is always first, so three injected statuses give four choices.
        PMSOrderStatus.ClearAll()
            .AddItem(new SysType { TypeCode = -1, TypeName = L.Text["全部"] })
            .AddRange(pmsOrderStatus.Items.ToArray());

        // SelectedPMSOrderStatus may still be null here, and then the filter's Status is null.
        QueryData();
        return base.Loaded(sender, e);
    }

    /// <summary>
    /// 查询参数
    /// </summary>
    [ObservableProperty]
    public BillInfoQueryModel queryModel;

    /// <summary>
    /// A new instance is assigned every time, so QueryModel raises its change notification even
    /// when the filter is unchanged.
    /// </summary>
    [RelayCommand]
    public void QueryData() =>
        QueryModel = new BillInfoQueryModel
        {
            Status = SelectedPMSOrderStatus?.TypeCode
        };

    [RelayCommand]
    public void QueryDataCallBack(PagerDto<NeedForIssueCard> billInfoDtos)
    {
        // Zero rows shows the hint and any other count hides it.
        EmptyDataTemplateVisibility = billInfoDtos.Datas.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

        // Only the current page's rows remain after this.
        NeedForIssueCards.ClearAll()
            .AddRange(billInfoDtos.Datas.ToArray());
    }

    [RelayCommand]
    public async Task Export()
    {
        // 显示加载动画
        using Loading loading = base.View.ShowLoading("Loading");
        // Uses the same status filter as QueryData, but DisablePager makes the export cover every
        // matching row, not a single page.
        var queryDto = new QueryDto<BillInfoQueryModel>(new BillInfoQueryModel
        {
            Status = SelectedPMSOrderStatus?.TypeCode
        }, new PaginationModel
        {
            DisablePager = true // 无需分页
        });

        var res = await httpClient.PostJsonAsync<QueryDto<BillInfoQueryModel>, PagerDto<NeedForIssueCard>>("/Api/NeedForIssueCard/GetBillInfos", queryDto);
        // On failure it shows the errors and returns without exporting. The using declaration
        // disposes the loading overlay on both paths.
        if (!res.Succeeded)
        {
            // 弹窗提示连接服务端任务失败
            await base.View.ShowError(res.Errors, "Error");
            return;
        }

        // Passes the view's QueryDataGrid together with the full result list.
        await ExcelHelper.ExportExcelFromDataGridUseDatas(this, base.View.AS<Views.QueryReport.PMSOrderView>().QueryDataGrid, res.Data.Datas);
    }

    [RelayCommand]
    public void CheckIn()
    {
        
    }

    [RelayCommand]
    public void CanOrder()
    {

    }

    [RelayCommand]
    public void CheckOut()
    {

    }
}
