/*
 * Drives a home page of tiles. It sizes the icons and lays out the rows from the saved user
 * configuration. It opens each feature dialog over the parent window, and shows the
 * consume-service tile only when the reader check reports consumption as enabled. The
 * configuration is fetched once and cached, then shared by the change commands and the Show
 * methods; each command writes the new mode, saves it, and reapplies it to the bound properties.
 * Loaded applies the stored settings, runs the reader check once, then subscribes so that check
 * reruns on every ReaderChangeMessage.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Messages;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.ConsumeService;
using ObdaNo.Shared.Views.DataManager;
using ObdaNo.Shared.Views.LostCardOrCancel;
using ObdaNo.Shared.Views.MakeSpecialCard;
using ObdaNo.Shared.Views.QueryReport;
using ObdaNo.Shared.Views.RoomSetting;
using ObdaNo.Shared.Views.SysManagement;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.Mains.HomePages;

public partial class HomePageViewModel:UserControlViewModelBase
{
    private readonly UserConfigService _userConfigService;
    private readonly ClientVar _clientVar;
    private readonly CheckRewriterService _checkRewriterService;
    /// <summary>
    /// Loaded on first use through ??= and then reused, so later commands change and save this same
    /// instance.
    /// </summary>
    private UserConfig _userConfig;
    
    #region 图标设置

    [ObservableProperty]private double _imageSize;
    
    [ObservableProperty]private double _fontSize;
    
    [ObservableProperty]private bool _checkBig;
    
    [ObservableProperty]private bool _checkMiddle;
    
    [ObservableProperty]private bool _checkSmall;

    [ObservableProperty]private bool _checkStart;
    
    [ObservableProperty]private bool _checkAuto;
    
    [ObservableProperty]private string _heightWidth;
    
    [ObservableProperty]private int _stackPanelMargin;
    
    [ObservableProperty]private Visibility _consumeServiceVisibility;
    

    #endregion

    #region 命令

    /// <summary>
    /// The parameter is parsed with ToInt32; 1, 2 and 3 select small, middle and big in
    /// ShowImageSize, while any other value is still saved but leaves the display unchanged.
    /// </summary>
    [RelayCommand]
    private void ChangeImageSize(string sizeMode)
    {
        _userConfig ??= _userConfigService.GetConfig();
        _userConfig.HomePageImageShowMode = sizeMode.ToInt32();
        _userConfigService.SaveConfig(_userConfig);
        ShowImageSize();
    }

    /// <summary>
    /// Same save-then-apply flow as ChangeImageSize: 0 and 1 are the handled row modes, and other
    /// values are stored without changing the layout.
    /// </summary>
    [RelayCommand]
    private void ChangeRowShowMode(string sizeMode)
    {
        _userConfig ??= _userConfigService.GetConfig();
        _userConfig.HomePageRowShowMode = sizeMode.ToInt32();
        _userConfigService.SaveConfig(_userConfig);
        ShowRowCount();
    }
    
    [RelayCommand]
    private void SysManagement()
    {
        // Each dialog is resolved from the container and shown modally with the parent view passed
        // in; the cast throws if ParentView is a non-null object that is not a Window.
        Ioc.Default.GetRequiredService<SysManagementView>().ShowDialog((Window)View.ParentView);
    }
    
    [RelayCommand]
    private void RoomSetting()
    {
        Ioc.Default.GetRequiredService<RoomSettingView>().ShowDialog((Window)View.ParentView);
    }
    [RelayCommand]
    private void MakeSpecialCard()
    {
        Ioc.Default.GetRequiredService<MakeSpecialCardView>().ShowDialog((Window)View.ParentView);
    }
    
    [RelayCommand]
    private void LoastAnUnLostCard()
    {
        Ioc.Default.GetRequiredService<LostCardOrCancelView>().ShowDialog((Window)View.ParentView);
    }

    [RelayCommand]
    private void QueryReport()
    {
        Ioc.Default.GetRequiredService<QueryReportView>().ShowDialog((Window)View.ParentView);
    }
    
    [RelayCommand]
    private void DataManagement()
    {
        Ioc.Default.GetRequiredService<DataManagerView>().ShowDialog((Window)View.ParentView);
    }

    [RelayCommand]
    private void ConsumeService()
    {
        Ioc.Default.GetRequiredService<ConsumeServiceView>().ShowDialog((Window)View.ParentView);
    }

    #endregion
    
    #region 构造函数

    public HomePageViewModel(UserConfigService userConfigService,ClientVar clientVar,CheckRewriterService checkRewriterService)
    {
        _userConfigService = userConfigService;
        _clientVar = clientVar;
        _checkRewriterService = checkRewriterService;
        //图标像素
        ImageSize = 72;
        FontSize = 16;
        
        
        //图标个数
        HeightWidth = "*";
        StackPanelMargin = 50;
        
        //是否显示消费
        ConsumeServiceVisibility = Visibility.Collapsed;
        
    }

    #endregion
    
    public override async Task Loaded(object sender, EventArgs e)
    {
        await base.Loaded(sender, e);
        //根据配置文件控制图标大小
        ShowImageSize();
        //根据配置文件显示图标个数
        ShowRowCount();
        //验证是否显示消费服务
        CheckConsumeServiceIsEnabled(null,null);
        //注册读卡器配置变化
        WeakReferenceMessenger.Default.Register<ReaderChangeMessage>(View!, CheckConsumeServiceIsEnabled);
    }

    /// <summary>
    /// 根据配置文件控制图标大小
    /// </summary>
    private void ShowImageSize()
    {
        _userConfig ??= _userConfigService.GetConfig();
        // A null mode means nothing was saved, so the current values stay as they are.
        if (_userConfig.HomePageImageShowMode is {} v)
        {
            switch (v)
            {
                // Example: mode 1 gives 48-unit icons with 14-unit text and checks only the small
                // option, so the three checks always match the chosen size.
                case 1:
                    ImageSize = 48;
                    FontSize = 14;
                    CheckBig = false;
                    CheckMiddle = false;
                    CheckSmall = true;
                    break;
                case 2:
                    ImageSize = 72;
                    FontSize = 16;
                    CheckBig = false;
                    CheckMiddle = true;
                    CheckSmall = false;
                    break;
                case 3:
                    ImageSize = 96;
                    FontSize = 18;
                    CheckBig = true;
                    CheckMiddle = false;
                    CheckSmall = false;
                    break;
            }
        }
    }
    
    /// <summary>
    /// 根据配置文件控制
    /// </summary>
    private void ShowRowCount()
    {
        _userConfig ??= _userConfigService.GetConfig();
        // A null row mode leaves the constructor defaults in place.
        if (_userConfig.HomePageRowShowMode is {} v)
        {
            switch (v)
            {
                case 0:
                    // The two row modes differ only in HeightWidth and which check is set; the
                    // margin is 50 in both.
                    HeightWidth = "*";
                    StackPanelMargin = 50;
                    CheckStart = true;
                    CheckAuto = false;
                    break;
                case 1:
                    HeightWidth = "Auto";
                    StackPanelMargin = 50;
                    CheckStart = false;
                    CheckAuto = true;
                    break;
            }
        }
    }
    
    /// <summary>
    /// Async void so it can serve as the messenger handler. EnableConsume is read only after the
    /// reader query finishes, and any value other than true hides the tile.
    /// </summary>
    private async void CheckConsumeServiceIsEnabled(object recipient, ReaderChangeMessage message)
    {
        try
        {
            await _checkRewriterService.GetReaderEnableModule();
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
            // A failed reader query hides the tile instead of leaving it in its previous state.
            ConsumeServiceVisibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// The property returns a new delegate on each read. It passes the sender to HighlightBorder,
    /// or null when the sender is not a Border.
    /// </summary>
    public MouseButtonEventHandler HomePageViewBorder_OnPreviewMouseDown =>new(((sender, _) =>
    {
        MainViewModel.HighlightBorder(sender as Border);
    }));
}
