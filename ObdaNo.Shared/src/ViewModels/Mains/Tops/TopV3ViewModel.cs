/*
 * Extends TopV2ViewModel and passes every dependency straight to the base, while Loaded and Closed
 * only await the base handlers. It adds a mouse-down handler, exposed as a property so a view can
 * attach it, that finds two named Border elements inside the sending TabControl's visual tree and
 * hands them together to MainViewModel.HighlightBorder. It also adds a generated
 * TabItemContentVisibility property that raises change notification.
 */
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Jobs;
using ObdaNo.Shared.Services;
using Furion.Schedule;
using MahApps.Metro.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using QRCoder;

namespace ObdaNo.Shared.ViewModels.Mains.Tops;

public partial class TopV3ViewModel : TopV2ViewModel
{
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="httpClient"></param>
    /// <param name="userConfigService"></param>
    /// <param name="systemConfigService"></param>
    /// <param name="schedulerFactory"></param>
    /// <param name="autoUpdatorService"></param>
    /// <param name="checkUpdateJob"></param>
    /// <param name="sysPowerServices"></param>
    /// <param name="checkRewriterService"></param>
    /// <param name="clientVar"></param>
    public TopV3ViewModel(HttpClient httpClient, UserConfigService userConfigService,
        SystemConfigService systemConfigService, ISchedulerFactory schedulerFactory,
        AutoUpdatorService autoUpdatorService, CheckUpdateJob checkUpdateJob, SysPowerServices sysPowerServices,
        CheckRewriterService checkRewriterService, ClientVar clientVar) : base(httpClient : httpClient,
        userConfigService : userConfigService, systemConfigService, schedulerFactory, autoUpdatorService,
        checkUpdateJob, sysPowerServices, checkRewriterService, clientVar)
    {
    }

    /// <summary>
    /// Tab选中变化时
    /// </summary>
    public MouseButtonEventHandler TopV3ViewBorder_OnPreviewMouseDown { get; } = (sender, _) =>
    {
        // 获取TabControl控件
        var tabControl = sender as TabControl;

        // 使用VisualTreeHelper查找Border元素
        var border = TreeHelper.FindChild<Border>(tabControl?.SelectedItem as DependencyObject, "SelectionHighlightBorder");
        // The selected item may not be a DependencyObject, and then the cast above yields null.
        // This lookup searches the whole TabControl instead, and it is skipped, giving null, when
        // the sender is not a TabControl.
        var contentBorder = tabControl == null
            ? null
            : TreeHelper.FindChild<Border>(tabControl, "PART_BorderSelectedContent");

        // Both results go in one collection, so either entry can be null here, for example when
        // the sender is not a TabControl.
        MainViewModel.HighlightBorder([border, contentBorder]);
    };

    /// <summary>
    /// 加载
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public override async Task Loaded(object sender, EventArgs e)
    {
        // Nothing runs before or after the base load, so this override behaves like the inherited
        // one.
        await base.Loaded(sender, e);
    }

    /// <summary>
    /// 关闭时
    /// </summary>
    public override async Task Closed(object sender, EventArgs e)
    {
        await base.Closed(sender, e);
    }

    /// <summary>
    /// Tab内容显示
    /// </summary>
    [ObservableProperty] private Visibility _tabItemContentVisibility;
}
