/*
 * Supplies dialog commands and one visibility flag to a view. Each relay command resolves a dialog
 * view from the Ioc container and shows it with the parent window as owner. A consume entry is
 * shown or hidden after a remote reader-rule refresh. The body of Loaded runs once per instance:
 * it starts an initial consume check, subscribes the View to ReaderChangeMessage so each reader
 * change repeats the check, and then awaits the base load.
 */
using System.Net.Http;
using System.Windows;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Jobs;
using ObdaNo.Shared.Messages;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.Views.CheckIn;
using ObdaNo.Shared.Views.ConsumeService;
using ObdaNo.Shared.Views.DataManager;
using ObdaNo.Shared.Views.LostCardOrCancel;
using ObdaNo.Shared.Views.MakeSpecialCard;
using ObdaNo.Shared.Views.QueryReport;
using ObdaNo.Shared.Views.RoomSetting;
using ObdaNo.Shared.Views.SysManagement;
using Furion.Schedule;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ObdaNo.Shared.ViewModels.Mains.Tops;

public partial class TopV4ViewModel : TopViewModel
{
    /// <summary>
    /// 规则服务
    /// </summary>
    private CheckRewriterService _checkRewriterService;

    private readonly ClientVar _clientVar;
    /// <summary>
    /// Set on the first Loaded call. Later calls return early, so neither the registration nor the
    /// base load is repeated.
    /// </summary>
    private bool _isLoaded;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="httpClient"></param>
    /// <param name="userConfigService"></param>
    /// <param name="schedulerFactory"></param>
    /// <param name="autoUpdatorService"></param>
    /// <param name="checkUpdateJob"></param>
    /// <param name="sysPowerServices"></param>
    /// <param name="clientVar"></param>
    /// <param name="checkRewriterService"></param>
    public TopV4ViewModel(HttpClient httpClient, UserConfigService userConfigService, ISchedulerFactory schedulerFactory,
        AutoUpdatorService autoUpdatorService, CheckUpdateJob checkUpdateJob, SysPowerServices sysPowerServices,
        ClientVar clientVar, CheckRewriterService checkRewriterService) : base(httpClient: httpClient,
        userConfigService: userConfigService, schedulerFactory, autoUpdatorService, checkUpdateJob,
        sysPowerServices, clientVar)
    {
        _checkRewriterService = checkRewriterService;
        _clientVar = clientVar;
        // ConsumeServiceVisibility is written as Visible only inside CheckConsumeServiceIsEnabled,
        // so the entry stays hidden until a check succeeds.
        ConsumeServiceVisibility = Visibility.Collapsed;
    }

    /// <summary>
    /// 加载
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public override async Task Loaded(object sender, EventArgs e)
    {
        // WeakReferenceMessenger throws when the same recipient registers twice for one message
        // type, so a second Loaded must stop here.
        if (_isLoaded) return;
        _isLoaded = true;

        // The async void check is not awaited. It runs up to its first await, and Loaded carries
        // on while the remote refresh is pending. The handler ignores both arguments, so null is
        // passed for each.
        CheckConsumeServiceIsEnabled(null, null);
        
        // The View is the recipient and the messenger holds it weakly, so this subscription does
        // not keep it alive. Each ReaderChangeMessage reruns the same check.
        WeakReferenceMessenger.Default.Register<ReaderChangeMessage>(View, CheckConsumeServiceIsEnabled);
        
        await base.Loaded(sender, e);
    }

    /// <summary>
    /// 关闭时
    /// </summary>
    public override async Task Closed(object sender, EventArgs e)
    {
        await base.Closed(sender, e);
    }

    #region 系统管理
    
    /// <summary>
    /// 系统管理命令
    /// </summary>
    [RelayCommand]
    private void SysManagement()
    {
        // The cast throws if ParentView is a non-null object that is not a Window, and
        // GetRequiredService throws if the view type is not registered. Every dialog command below
        // follows this same pattern.
        Ioc.Default.GetRequiredService<SysManagementView>().ShowDialog((Window)View.ParentView, false);
    }

    #endregion
    
    #region 客房设置

    /// <summary>
    /// 客房设置命令
    /// </summary>
    [RelayCommand]
    private void RoomSetting()
    {
        Ioc.Default.GetRequiredService<RoomSettingView>().ShowDialog((Window)View.ParentView, false);
    }

    #endregion

    #region 办卡记录

    /// <summary>
    /// 办卡记录命令
    /// </summary>
    [RelayCommand]
    private void CheckInRecord()
    {
        Ioc.Default.GetRequiredService<CheckInRecordView>().ShowDialog((Window)View.ParentView, false);
    }

    #endregion

    #region 制作特殊卡

    /// <summary>
    /// 制作特殊卡命令
    /// </summary>
    [RelayCommand]
    private void MakeSpecialCard()
    {
        Ioc.Default.GetRequiredService<MakeSpecialCardView>().ShowDialog((Window)View.ParentView, false);
    }

    #endregion

    #region 挂失/解挂卡

    /// <summary>
    /// 挂失/解挂卡命令
    /// </summary>
    [RelayCommand]
    private void LoastAnUnLostCard()
    {
        Ioc.Default.GetRequiredService<LostCardOrCancelView>().ShowDialog((Window)View.ParentView, false);
    }

    #endregion

    #region 查询报表

    /// <summary>
    /// 查询报表命令
    /// </summary>
    [RelayCommand]
    private void QueryReport()
    {
        Ioc.Default.GetRequiredService<QueryReportView>().ShowDialog((Window)View.ParentView, false);
    }

    #endregion
    
    #region 数据管理

    /// <summary>
    /// 数据管理
    /// </summary>
    [RelayCommand]
    private void DataManagement()
    {
        Ioc.Default.GetRequiredService<DataManagerView>().ShowDialog((Window)View.ParentView, false);
    }

    #endregion

    #region 消费服务

    /// <summary>
    /// 消费服务可见性
    /// </summary>
    [ObservableProperty] private Visibility _consumeServiceVisibility;

    /// <summary>
    /// 检查消费服务是否开启
    /// </summary>
    private async void CheckConsumeServiceIsEnabled(object recipient, ReaderChangeMessage message)
    {
        // The catch matters because the method is async void, so no caller could catch an
        // exception thrown from it. Any failure hides the entry instead.
        try
        {
            //远程刷新规则
            await _checkRewriterService.GetReaderEnableModule();

            // The flag is read only after the awaited refresh has finished, and only a value of
            // exactly true shows the entry.
            if (_clientVar.EnableConsume == true)
            {
                ConsumeServiceVisibility = Visibility.Visible;
            }
            else
            {
                ConsumeServiceVisibility = Visibility.Collapsed;
            }
        }
        catch (Exception)
        {
            // A failed refresh hides the entry even if an earlier check had made it visible.
            ConsumeServiceVisibility = Visibility.Collapsed;
        }
    }
    
    /// <summary>
    /// 消费管理
    /// </summary>
    [RelayCommand]
    private void ConsumeService()
    {
        // The command itself does not look at ConsumeServiceVisibility before opening the dialog.
        Ioc.Default.GetRequiredService<ConsumeServiceView>().ShowDialog((Window)View.ParentView, false);
    }

    #endregion
}
