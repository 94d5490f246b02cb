/*
 * Hosts the query and report tabs and decides which optional report tabs appear. Loaded reads the
 * system configuration and turns four nullable flags into Visibility values. If a saved tab index
 * is 4 or more, it then scrolls the matching tab strip's ScrollViewer. The Section1 and Section2
 * enums record the tab order, so each member's value equals its tab index.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.QueryReport;
using MaterialDesignThemes.Wpf.Helpers;
using System.Windows;
using System.Windows.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.QueryReport;

/// <summary>
/// 查询报表视图模型
/// </summary>
public partial class QueryReportViewModel : ViewModelBase
{
    /// <summary>
    /// 查询选项卡(Query)的顺序
    /// </summary>
    public enum Section1
    {
        /// <summary>
        /// The values follow tab positions: CheckInBillInfo is 0 and SysLog is 6.
        /// </summary>
        CheckInBillInfo,
        BillInfo,
        MakeCardRecord,
        MakeMutiDoorCardRecord,
        OpenLockRecord,
        EarlyWarningLongRenting,
        SysLog,
    }

    /// <summary>
    /// 报表选项卡(Report)的顺序
    /// </summary>
    public enum Section2
    {
        /// <summary>
        /// The values follow tab positions: CardInfo is 0 and PMSOrder is 4, the same threshold
        /// Loaded checks.
        /// </summary>
        CardInfo,
        OughtCheckOut,
        WithoutCardCheckOut,
        OperatorReport,
        PMSOrder,
    }

    /// <summary>
    /// 系统配置服务
    /// </summary>
    private readonly SystemConfigService systemConfigService;

    /// <summary>
    /// 当前选中的查询选项卡索引
    /// </summary>
    [ObservableProperty]
    public int selectedIndex0;

    /// <summary>
    /// 当前选中的报表选项卡索引
    /// </summary>
    [ObservableProperty]
    public int selectedIndex1;

    /// <summary>
    /// 当前选中的PMS工单选项卡索引
    /// </summary>
    [ObservableProperty]
    public int selectedIndex2;

    /// <summary>
    /// 是否启用查询出应收
    /// </summary>
    [ObservableProperty]
    public Visibility enableQryOughtToOut;

    /// <summary>
    /// 是否启用查询出未发卡记录
    /// </summary>
    [ObservableProperty]
    public Visibility enableQryOutWithoutCard;

    /// <summary>
    /// 是否启用操作员报表
    /// </summary>
    [ObservableProperty]
    public Visibility enableQryOperatorReport;

    /// <summary>
    /// 是否启用PMS外部订单
    /// </summary>
    [ObservableProperty]
    public Visibility enablePMSOrder;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="systemConfigService">系统配置服务</param>
    public QueryReportViewModel(
        SystemConfigService systemConfigService
        )
    {
        // Kept for Loaded, which reads the configuration.
        this.systemConfigService = systemConfigService;
    }

    /// <summary>
    /// The configuration is fetched on each call, so the flags match the settings at that time, not
    /// at construction.
    /// </summary>
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        // 启用相应查询
        var config = await systemConfigService.GetConfigAsync();

        // A null setting counts as false and gives Collapsed, which removes the tab from layout
        // instead of only hiding it.
        EnableQryOughtToOut = (config.EnableQryOughtToOut ?? false) ? Visibility.Visible : Visibility.Collapsed;
        EnableQryOutWithoutCard = (config.EnableQryOutWithoutCard ?? false) ? Visibility.Visible : Visibility.Collapsed;
        EnableQryOperatorReport = (config.EnableQryOperatorReport ?? false) ? Visibility.Visible : Visibility.Collapsed;
        EnablePMSOrder = (config.System_EnablePMSOrder ?? false) ? Visibility.Visible : Visibility.Collapsed;
        // 暂时 设计成4 表示我们需要手动滚动到选项卡最右侧
        // 定位到可以显示的 ScrollViewer
        if (SelectedIndex1 >= 4)
        {
            // Searches the Query element's visual children for the ScrollViewer named
            // TabScrollViewer. FirstOrDefault yields null when none matches, so the call below is
            // null-conditional.
            var queryScrollViewer = this.View.AS<QueryReportView>().Query.FindVisualChild<ScrollViewer>().FirstOrDefault(s => s.Name is "TabScrollViewer");
            queryScrollViewer?.ScrollToBottom();
        }
        // 滚到最右边
        if (SelectedIndex2 >= 4)
        {
            // Same lookup as above, but inside the Report element, when SelectedIndex2 is 4 or
            // more.
            var queryScrollViewer = this.View.AS<QueryReportView>().Report.FindVisualChild<ScrollViewer>().FirstOrDefault(s => s.Name is "TabScrollViewer");
            queryScrollViewer?.ScrollToBottom();
        }
    }
}
