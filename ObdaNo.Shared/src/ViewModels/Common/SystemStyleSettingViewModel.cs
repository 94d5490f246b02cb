/*
 * Lets the user pick one of four stored page-style slots and one of four left-menu presets, edit
 * the colours and font size, and then persist and publish the result. Loaded copies the style
 * currently held by the static SystemStyleService into the observable properties and sets the
 * radio flags. The style commands then refill those properties from the user config slot they
 * select. Every property change runs a generated hook that enables Apply. Apply writes only the
 * differing values into the slot named by SystemStyle, saves the config when something differed,
 * and copies all values back to SystemStyleService so the running application sees them.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.Common;

/// <summary>
/// 系统样式设置视图模型类
/// </summary>
public partial class SystemStyleSettingViewModel : ViewModelBase
{
    /// <summary>
    /// 用户配置服务实例
    /// </summary>
    private readonly UserConfigService _userConfigService;

    /// <summary>
    /// 构造函数
    /// </summary>
    public SystemStyleSettingViewModel(UserConfigService userConfigService)
    {
        // The service is the only source of persisted settings here. Loaded, each system-style
        // command and Apply each fetch the config again through it rather than caching a copy in
        // this class.
        _userConfigService = userConfigService;
    }

    /// <summary>
    /// 页面加载事件处理方法
    /// </summary>
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        // The form starts from the values SystemStyleService holds, which Apply updates after
        // saving, not from the config file. Each assignment that differs from the field's current
        // value fires its generated OnXChanged hook.
        SystemStyle = SystemStyleService.SystemStyle;
        PageTitleBarBackground = SystemStyleService.PageTitleBarBackground;
        PageBackground = SystemStyleService.PageBackground;
        PageFontSize = SystemStyleService.PageFontSize;
        PageTitleForeground = SystemStyleService.PageTitleForeground;
        PageFormBackground = SystemStyleService.PageFormBackground;
        PageButtonBackground = SystemStyleService.PageButtonBackground;
        PageDataGridBackground = SystemStyleService.PageDataGridBackground;
        PageTabHeaderBackground = SystemStyleService.PageTabHeaderBackground;
        PageTabHeaderForeground = SystemStyleService.PageTabHeaderForeground;
        LeftMenuTabStyle = SystemStyleService.LeftMenuTabStyle;
        LeftMenuTabBackground = SystemStyleService.LeftMenuTabBackground;
        LeftMenuTabForeground = SystemStyleService.LeftMenuTabForeground;
        LeftMenuTabSelectionBackground = SystemStyleService.LeftMenuTabSelectionBackground;
        MainPageTopBackground = SystemStyleService.MainPageTopBackground;
        MainPageBottomBackground = SystemStyleService.MainPageBottomBackground;
        RoomStatusPageExpanderHeaderBackground = SystemStyleService.RoomStatusPageExpanderHeaderBackground;
        RoomStatusPageExpanderBodyBackground = SystemStyleService.RoomStatusPageExpanderBodyBackground;
        // No change hook sets the system-style radio flags, so this switch is the only place they
        // are set. A null value, or one outside 1 to 4, leaves all four unchecked.
        switch (SystemStyle)
        {
            case 1:
                DefaultSystemStyle1IsChecked = true; break;
            case 2:
                DefaultSystemStyle2IsChecked = true; break;
            case 3:
                DefaultSystemStyle3IsChecked = true; break;
            case 4:
                CustomSystemStyleIsChecked = true; break;
        }
        // OnLeftMenuTabStyleChanged also sets these flags, but the generated setter only calls it
        // when the value actually changes. If the service holds 1, which equals the field's
        // initial value, the hook never runs, and this switch is what checks the first preset.
        switch (LeftMenuTabStyle)
        {
            case 1:
                DefaultLeftMenuTabStyle1IsChecked = true; break;
            case 2:
                DefaultLeftMenuTabStyle2IsChecked = true; break;
            case 3:
                DefaultLeftMenuTabStyle3IsChecked = true; break;
            case 4:
                CustomLeftMenuTabStyleIsChecked = true; break;
        }
        // The four swatch backgrounds are read from the persisted config, one per slot
        // (PageBackground, PageBackground2, 3 and 4). Each choice therefore previews its own saved
        // page background, whichever slot is active.
        UserConfig userConfig = await _userConfigService.GetConfigAsync();
        DefaultSystemStyle1PageBackground = userConfig.PageBackground;
        DefaultSystemStyle2PageBackground = userConfig.PageBackground2;
        DefaultSystemStyle3PageBackground = userConfig.PageBackground3;
        CustomSystemStylePageBackground = userConfig.PageBackground4;
        // This must come after every assignment above, because each change hook sets
        // ApplyIsEnabled to true. For example, loading a font size of 14 over the default 13 fires
        // OnPageFontSizeChanged, which would leave Apply enabled even though the user has edited
        // nothing.
        ApplyIsEnabled = false;
        // Set last, once the form is filled; Closed clears it again.
        SystemStyleService.SystemStyleSettingViewIsShow = true;
    }

    /// <summary>
    /// 页面关闭事件处理方法
    /// </summary>
    public override Task Closed(object sender, EventArgs e)
    {
        // Cleared before the base handler runs, so the flag is already false by the time
        // base.Closed executes.
        SystemStyleService.SystemStyleSettingViewIsShow = false;
        return base.Closed(sender, e);
    }

    [ObservableProperty]
    private int selectedIndex = 0;

    // 样式******************************************************//
    #region 样式

    /// <summary>
    /// 系统样式
    /// </summary>
    [ObservableProperty]
    private int? systemStyle = 1;
    /// <summary>
    /// 页面标题栏背景色
    /// </summary>
    [ObservableProperty]
    private string? pageTitleBarBackground = "#F0F0F0";
    /// <summary>
    /// 页面背景色
    /// </summary>
    [ObservableProperty]
    private string? pageBackground = "#E1E5E4";
    /// <summary>
    /// 页面默认字体大小
    /// </summary>
    [ObservableProperty]
    private int? pageFontSize = 13;
    /// <summary>
    /// 页面标题前景色
    /// </summary>
    [ObservableProperty]
    private string? pageTitleForeground = "#000000";
    /// <summary>
    /// 页面表单背景色
    /// </summary>
    [ObservableProperty]
    private string? pageFormBackground = "#F1F1F1";
    /// <summary>
    /// 页面按钮背景色
    /// </summary>
    [ObservableProperty]
    private string? pageButtonBackground = "#C9DBE6";
    /// <summary>
    /// 页面表格背景色
    /// </summary>
    [ObservableProperty]
    private string? pageDataGridBackground = "#FFFFFF";
    /// <summary>
    /// 页面选项卡标题栏背景色
    /// </summary>
    [ObservableProperty]
    private string? pageTabHeaderBackground = "#008000";
    /// <summary>
    /// 页面选项卡标题栏前景色
    /// </summary>
    [ObservableProperty]
    private string? pageTabHeaderForeground = "#673AB7";

    /// <summary>
    /// 左侧菜单样式
    /// </summary>
    [ObservableProperty]
    private int? leftMenuTabStyle = 1;
    /// <summary>
    /// 左侧菜单背景色
    /// </summary>
    [ObservableProperty]
    private string? leftMenuTabBackground = "#182D60";
    /// <summary>
    /// 左侧菜单前景色
    /// </summary>
    [ObservableProperty]
    private string? leftMenuTabForeground = "#FFFFFF";
    /// <summary>
    /// 左侧菜单选中色
    /// </summary>
    [ObservableProperty]
    private string? leftMenuTabSelectionBackground = "#D6B66C";

    /// <summary>
    /// 主页面头部背景色
    /// </summary>
    [ObservableProperty]
    private string? mainPageTopBackground = "#F1F1F1";
    /// <summary>
    /// 主页面底部背景色
    /// </summary>
    [ObservableProperty]
    private string? mainPageBottomBackground = "#F2F2F2";

    /// <summary>
    /// 房态页面扩展器头部背景色
    /// </summary>
    [ObservableProperty]
    private string? roomStatusPageExpanderHeaderBackground = "#F0F0F0";
    /// <summary>
    /// 房态页面扩展器内容区背景色
    /// </summary>
    [ObservableProperty]
    private string? roomStatusPageExpanderBodyBackground = "#FFFFFF";

    /// <summary>
    /// Set only by Loaded. The four system-style commands do not touch these flags.
    /// </summary>
    [ObservableProperty]
    private bool defaultSystemStyle1IsChecked;
    /// <summary>
    /// Swatch preview for slot 1. Loaded refreshes it from the config, and Apply refreshes it when
    /// it saves a new slot-1 page background.
    /// </summary>
    [ObservableProperty]
    private string? defaultSystemStyle1PageBackground = "#E1E5E4";
    /// <summary>
    /// Loads slot 1, whose config fields carry no numeric suffix. As a RelayCommand on an async
    /// method, it is exposed as DefaultSystemStyle1Command.
    /// </summary>
    [RelayCommand]
    public async Task DefaultSystemStyle1()
    {
        // SystemStyle changes before the await. If GetConfigAsync throws, the id is already 1
        // while the other properties still hold the previous slot's values.
        SystemStyle = 1;
        UserConfig userConfig = await _userConfigService.GetConfigAsync();
        // Each of these assignments enables Apply only if it differs from the value now shown.
        // Reselecting the slot that is already displayed may therefore change nothing.
        PageTitleBarBackground = userConfig.PageTitleBarBackground;
        PageBackground = userConfig.PageBackground;
        PageFontSize = userConfig.PageFontSize;
        PageTitleForeground = userConfig.PageTitleForeground;
        PageFormBackground = userConfig.PageFormBackground;
        PageButtonBackground = userConfig.PageButtonBackground;
        PageDataGridBackground = userConfig.PageDataGridBackground;
        PageTabHeaderBackground = userConfig.PageTabHeaderBackground;
        PageTabHeaderForeground = userConfig.PageTabHeaderForeground;
        // Assigning the stored left-menu id here also moves the left-menu radio check through
        // OnLeftMenuTabStyleChanged, when the value differs.
        LeftMenuTabStyle = userConfig.LeftMenuTabStyle;
        LeftMenuTabBackground = userConfig.LeftMenuTabBackground;
        LeftMenuTabForeground = userConfig.LeftMenuTabForeground;
        LeftMenuTabSelectionBackground = userConfig.LeftMenuTabSelectionBackground;
        MainPageTopBackground = userConfig.MainPageTopBackground;
        MainPageBottomBackground = userConfig.MainPageBottomBackground;
        RoomStatusPageExpanderHeaderBackground = userConfig.RoomStatusPageExpanderHeaderBackground;
        RoomStatusPageExpanderBodyBackground = userConfig.RoomStatusPageExpanderBodyBackground;
    }

    /// <summary>
    /// Checked by Loaded when the applied SystemStyle is 2.
    /// </summary>
    [ObservableProperty]
    private bool defaultSystemStyle2IsChecked;
    /// <summary>
    /// Swatch preview for slot 2, loaded from PageBackground2 and updated by Apply in case 2.
    /// </summary>
    [ObservableProperty]
    private string? defaultSystemStyle2PageBackground = "#A1A5A4";
    /// <summary>
    /// Same flow as DefaultSystemStyle1, but it reads the fields suffixed 2. This is what Apply
    /// writes back to when SystemStyle is 2.
    /// </summary>
    [RelayCommand]
    public async Task DefaultSystemStyle2()
    {
        // Set before the config is read, so Apply targets slot 2 even if the user edits before the
        // fields below are filled.
        SystemStyle = 2;
        UserConfig userConfig = await _userConfigService.GetConfigAsync();
        // Every property is taken from the slot-2 field of the same name. A null in the config is
        // copied through, because the properties are nullable.
        PageTitleBarBackground = userConfig.PageTitleBarBackground2;
        PageBackground = userConfig.PageBackground2;
        PageFontSize = userConfig.PageFontSize2;
        PageTitleForeground = userConfig.PageTitleForeground2;
        PageFormBackground = userConfig.PageFormBackground2;
        PageButtonBackground = userConfig.PageButtonBackground2;
        PageDataGridBackground = userConfig.PageDataGridBackground2;
        PageTabHeaderBackground = userConfig.PageTabHeaderBackground2;
        PageTabHeaderForeground = userConfig.PageTabHeaderForeground2;
        LeftMenuTabStyle = userConfig.LeftMenuTabStyle2;
        LeftMenuTabBackground = userConfig.LeftMenuTabBackground2;
        LeftMenuTabForeground = userConfig.LeftMenuTabForeground2;
        LeftMenuTabSelectionBackground = userConfig.LeftMenuTabSelectionBackground2;
        MainPageTopBackground = userConfig.MainPageTopBackground2;
        MainPageBottomBackground = userConfig.MainPageBottomBackground2;
        RoomStatusPageExpanderHeaderBackground = userConfig.RoomStatusPageExpanderHeaderBackground2;
        RoomStatusPageExpanderBodyBackground = userConfig.RoomStatusPageExpanderBodyBackground2;
    }

    /// <summary>
    /// Checked by Loaded when the applied SystemStyle is 3.
    /// </summary>
    [ObservableProperty]
    private bool defaultSystemStyle3IsChecked;
    /// <summary>
    /// Swatch preview for slot 3, loaded from PageBackground3 and updated by Apply in case 3.
    /// </summary>
    [ObservableProperty]
    private string? defaultSystemStyle3PageBackground = "#C1C5C4";
    /// <summary>
    /// Same flow as the other slots, but it reads the fields suffixed 3.
    /// </summary>
    [RelayCommand]
    public async Task DefaultSystemStyle3()
    {
        // Id 3 selects case 3 in Apply, so later edits are saved into the suffix-3 fields.
        SystemStyle = 3;
        UserConfig userConfig = await _userConfigService.GetConfigAsync();
        PageTitleBarBackground = userConfig.PageTitleBarBackground3;
        PageBackground = userConfig.PageBackground3;
        PageFontSize = userConfig.PageFontSize3;
        PageTitleForeground = userConfig.PageTitleForeground3;
        PageFormBackground = userConfig.PageFormBackground3;
        PageButtonBackground = userConfig.PageButtonBackground3;
        PageDataGridBackground = userConfig.PageDataGridBackground3;
        PageTabHeaderBackground = userConfig.PageTabHeaderBackground3;
        PageTabHeaderForeground = userConfig.PageTabHeaderForeground3;
        LeftMenuTabStyle = userConfig.LeftMenuTabStyle3;
        LeftMenuTabBackground = userConfig.LeftMenuTabBackground3;
        LeftMenuTabForeground = userConfig.LeftMenuTabForeground3;
        LeftMenuTabSelectionBackground = userConfig.LeftMenuTabSelectionBackground3;
        MainPageTopBackground = userConfig.MainPageTopBackground3;
        MainPageBottomBackground = userConfig.MainPageBottomBackground3;
        RoomStatusPageExpanderHeaderBackground = userConfig.RoomStatusPageExpanderHeaderBackground3;
        RoomStatusPageExpanderBodyBackground = userConfig.RoomStatusPageExpanderBodyBackground3;
    }

    /// <summary>
    /// Checked by Loaded when the applied SystemStyle is 4.
    /// </summary>
    [ObservableProperty]
    private bool customSystemStyleIsChecked;
    /// <summary>
    /// Swatch preview for slot 4, loaded from PageBackground4 and updated by Apply in case 4.
    /// </summary>
    [ObservableProperty]
    private string? customSystemStylePageBackground = "#DEB887";
    /// <summary>
    /// Loads the fourth, custom slot from the fields suffixed 4. Its storage and Apply handling
    /// match the three default slots.
    /// </summary>
    [RelayCommand]
    public async Task CustomSystemStyle()
    {
        // Id 4 maps to case 4 in Apply and to CustomSystemStyleIsChecked in Loaded.
        SystemStyle = 4;
        UserConfig userConfig = await _userConfigService.GetConfigAsync();
        PageTitleBarBackground = userConfig.PageTitleBarBackground4;
        PageBackground = userConfig.PageBackground4;
        PageFontSize = userConfig.PageFontSize4;
        PageTitleForeground = userConfig.PageTitleForeground4;
        PageFormBackground = userConfig.PageFormBackground4;
        PageButtonBackground = userConfig.PageButtonBackground4;
        PageDataGridBackground = userConfig.PageDataGridBackground4;
        PageTabHeaderBackground = userConfig.PageTabHeaderBackground4;
        PageTabHeaderForeground = userConfig.PageTabHeaderForeground4;
        LeftMenuTabStyle = userConfig.LeftMenuTabStyle4;
        LeftMenuTabBackground = userConfig.LeftMenuTabBackground4;
        LeftMenuTabForeground = userConfig.LeftMenuTabForeground4;
        LeftMenuTabSelectionBackground = userConfig.LeftMenuTabSelectionBackground4;
        MainPageTopBackground = userConfig.MainPageTopBackground4;
        MainPageBottomBackground = userConfig.MainPageBottomBackground4;
        RoomStatusPageExpanderHeaderBackground = userConfig.RoomStatusPageExpanderHeaderBackground4;
        RoomStatusPageExpanderBodyBackground = userConfig.RoomStatusPageExpanderBodyBackground4;
    }

    /// <summary>
    /// Set by Loaded and by OnLeftMenuTabStyleChanged when LeftMenuTabStyle is 1.
    /// </summary>
    [ObservableProperty]
    private bool defaultLeftMenuTabStyle1IsChecked;
    /// <summary>
    /// The left-menu presets change only the id and the three left-menu colours, using constants in
    /// code rather than config values. Apply stores them in whichever system-style slot is current.
    /// </summary>
    [RelayCommand]
    public void DefaultLeftMenuTabStyle1()
    {
        // Setting the id fires OnLeftMenuTabStyleChanged, which checks the matching radio flag
        // when the value differs.
        LeftMenuTabStyle = 1;
        LeftMenuTabBackground = "#182D60";
        LeftMenuTabForeground = "#FFFFFF";
        LeftMenuTabSelectionBackground = "#D6B66C";
    }

    [ObservableProperty]
    private bool defaultLeftMenuTabStyle2IsChecked;
    [RelayCommand]
    public void DefaultLeftMenuTabStyle2()
    {
        // Preset 2 differs from preset 1 only in its background; the foreground and selection
        // colours are the same.
        LeftMenuTabStyle = 2;
        LeftMenuTabBackground = "#131432";
        LeftMenuTabForeground = "#FFFFFF";
        LeftMenuTabSelectionBackground = "#D6B66C";
    }

    [ObservableProperty]
    private bool defaultLeftMenuTabStyle3IsChecked;
    [RelayCommand]
    public void DefaultLeftMenuTabStyle3()
    {
        // Preset 3 likewise changes only the background colour.
        LeftMenuTabStyle = 3;
        LeftMenuTabBackground = "#64A15E";
        LeftMenuTabForeground = "#FFFFFF";
        LeftMenuTabSelectionBackground = "#D6B66C";
    }

    [ObservableProperty]
    private bool customLeftMenuTabStyleIsChecked;
    [RelayCommand]
    public void CustomLeftMenuTabStyle()
    {
        // The custom choice changes only the id and keeps the current colours. The user then edits
        // them by hand, and Apply saves them under id 4 in the current slot.
        LeftMenuTabStyle = 4;
    }

    /// <summary>
    /// Cleared by Loaded and at the end of Apply; set by every property change hook.
    /// </summary>
    [ObservableProperty]
    private bool applyIsEnabled;

    /// <summary>
    /// 当任何属性发生改变时，设置Apply命令可用
    /// </summary>
    public void SetApplyIsEnabled()
    {
        // The value is not compared with the saved config. Editing a colour and then typing the
        // old value back leaves Apply enabled, and Apply then finds no difference and skips the
        // save.
        ApplyIsEnabled = true;
    }

    /// <summary>
    /// 应用命令
    /// </summary>
    [RelayCommand]
    async Task Apply()
    {
        // Accumulates across every comparison below, so one differing value is enough to trigger
        // the save and the publish step.
        bool settingHasChanged = false;
        // The config is read again here, so the comparison is against the stored values and not
        // against what Loaded or a style command read earlier.
        UserConfig userConfig = await _userConfigService.GetConfigAsync();
        // SystemStyle is compared outside the switch. Switching to another slot without editing
        // anything still counts as a change and is saved.
        if (userConfig.SystemStyle != SystemStyle)
        {
            userConfig.SystemStyle = SystemStyle;
            settingHasChanged = true;
        }
        // The current id picks which suffixed set of config fields receives the values. A null id,
        // or one outside 1 to 4, skips every case, so only SystemStyle can have changed.
        switch (SystemStyle)
        {
            // Slot 1 uses the unsuffixed config fields. Comparisons use string and nullable-int
            // equality, so null equals null and differs from any value.
            case 1:
                if (userConfig.PageTitleBarBackground != PageTitleBarBackground)
                {
                    userConfig.PageTitleBarBackground = PageTitleBarBackground;
                    settingHasChanged = true;
                }
                // For example, if the stored PageBackground is "#E1E5E4" and the form holds
                // "#FFFFFF", the field is overwritten, the swatch follows, and settingHasChanged
                // becomes true.
                if (userConfig.PageBackground != PageBackground)
                {
                    userConfig.PageBackground = PageBackground;
                    // Keeps the slot-1 swatch in line with the value just written, without waiting
                    // for the next Loaded.
                    DefaultSystemStyle1PageBackground = PageBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageFontSize != PageFontSize)
                {
                    userConfig.PageFontSize = PageFontSize;
                    settingHasChanged = true;
                }
                if (userConfig.PageTitleForeground != PageTitleForeground)
                {
                    userConfig.PageTitleForeground = PageTitleForeground;
                    settingHasChanged = true;
                }
                if (userConfig.PageFormBackground != PageFormBackground)
                {
                    userConfig.PageFormBackground = PageFormBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageButtonBackground != PageButtonBackground)
                {
                    userConfig.PageButtonBackground = PageButtonBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageDataGridBackground != PageDataGridBackground)
                {
                    userConfig.PageDataGridBackground = PageDataGridBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageTabHeaderBackground != PageTabHeaderBackground)
                {
                    userConfig.PageTabHeaderBackground = PageTabHeaderBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageTabHeaderForeground != PageTabHeaderForeground)
                {
                    userConfig.PageTabHeaderForeground = PageTabHeaderForeground;
                    settingHasChanged = true;
                }
                // The left-menu id is stored per slot, so each system style remembers its own
                // left-menu choice. Selecting that slot later restores the choice through the
                // style command.
                if (userConfig.LeftMenuTabStyle != LeftMenuTabStyle)
                {
                    userConfig.LeftMenuTabStyle = LeftMenuTabStyle;
                    settingHasChanged = true;
                }
                if (userConfig.LeftMenuTabBackground != LeftMenuTabBackground)
                {
                    userConfig.LeftMenuTabBackground = LeftMenuTabBackground;
                    settingHasChanged = true;
                }
                if (userConfig.LeftMenuTabForeground != LeftMenuTabForeground)
                {
                    userConfig.LeftMenuTabForeground = LeftMenuTabForeground;
                    settingHasChanged = true;
                }
                if (userConfig.LeftMenuTabSelectionBackground != LeftMenuTabSelectionBackground)
                {
                    userConfig.LeftMenuTabSelectionBackground = LeftMenuTabSelectionBackground;
                    settingHasChanged = true;
                }
                if (userConfig.MainPageTopBackground != MainPageTopBackground)
                {
                    userConfig.MainPageTopBackground = MainPageTopBackground;
                    settingHasChanged = true;
                }
                if (userConfig.MainPageBottomBackground != MainPageBottomBackground)
                {
                    userConfig.MainPageBottomBackground = MainPageBottomBackground;
                    settingHasChanged = true;
                }
                if (userConfig.RoomStatusPageExpanderHeaderBackground != RoomStatusPageExpanderHeaderBackground)
                {
                    userConfig.RoomStatusPageExpanderHeaderBackground = RoomStatusPageExpanderHeaderBackground;
                    settingHasChanged = true;
                }
                if (userConfig.RoomStatusPageExpanderBodyBackground != RoomStatusPageExpanderBodyBackground)
                {
                    userConfig.RoomStatusPageExpanderBodyBackground = RoomStatusPageExpanderBodyBackground;
                    settingHasChanged = true;
                }
                // Only the matching slot is touched; the other three slots in the config keep
                // their stored values.
                break;
            // Slot 2 follows the same comparisons, writing into the fields suffixed 2.
            case 2:
                if (userConfig.PageTitleBarBackground2 != PageTitleBarBackground)
                {
                    userConfig.PageTitleBarBackground2 = PageTitleBarBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageBackground2 != PageBackground)
                {
                    userConfig.PageBackground2 = PageBackground;
                    // Refreshes the slot-2 swatch when its page background changes.
                    DefaultSystemStyle2PageBackground = PageBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageFontSize2 != PageFontSize)
                {
                    userConfig.PageFontSize2 = PageFontSize;
                    settingHasChanged = true;
                }
                if (userConfig.PageTitleForeground2 != PageTitleForeground)
                {
                    userConfig.PageTitleForeground2 = PageTitleForeground;
                    settingHasChanged = true;
                }
                if (userConfig.PageFormBackground2 != PageFormBackground)
                {
                    userConfig.PageFormBackground2 = PageFormBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageButtonBackground2 != PageButtonBackground)
                {
                    userConfig.PageButtonBackground2 = PageButtonBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageDataGridBackground2 != PageDataGridBackground)
                {
                    userConfig.PageDataGridBackground2 = PageDataGridBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageTabHeaderBackground2 != PageTabHeaderBackground)
                {
                    userConfig.PageTabHeaderBackground2 = PageTabHeaderBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageTabHeaderForeground2 != PageTabHeaderForeground)
                {
                    userConfig.PageTabHeaderForeground2 = PageTabHeaderForeground;
                    settingHasChanged = true;
                }
                // Saved into LeftMenuTabStyle2, so DefaultSystemStyle2 restores this left-menu id.
                if (userConfig.LeftMenuTabStyle2 != LeftMenuTabStyle)
                {
                    userConfig.LeftMenuTabStyle2 = LeftMenuTabStyle;
                    settingHasChanged = true;
                }
                if (userConfig.LeftMenuTabBackground2 != LeftMenuTabBackground)
                {
                    userConfig.LeftMenuTabBackground2 = LeftMenuTabBackground;
                    settingHasChanged = true;
                }
                if (userConfig.LeftMenuTabForeground2 != LeftMenuTabForeground)
                {
                    userConfig.LeftMenuTabForeground2 = LeftMenuTabForeground;
                    settingHasChanged = true;
                }
                if (userConfig.LeftMenuTabSelectionBackground2 != LeftMenuTabSelectionBackground)
                {
                    userConfig.LeftMenuTabSelectionBackground2 = LeftMenuTabSelectionBackground;
                    settingHasChanged = true;
                }
                if (userConfig.MainPageTopBackground2 != MainPageTopBackground)
                {
                    userConfig.MainPageTopBackground2 = MainPageTopBackground;
                    settingHasChanged = true;
                }
                if (userConfig.MainPageBottomBackground2 != MainPageBottomBackground)
                {
                    userConfig.MainPageBottomBackground2 = MainPageBottomBackground;
                    settingHasChanged = true;
                }
                if (userConfig.RoomStatusPageExpanderHeaderBackground2 != RoomStatusPageExpanderHeaderBackground)
                {
                    userConfig.RoomStatusPageExpanderHeaderBackground2 = RoomStatusPageExpanderHeaderBackground;
                    settingHasChanged = true;
                }
                if (userConfig.RoomStatusPageExpanderBodyBackground2 != RoomStatusPageExpanderBodyBackground)
                {
                    userConfig.RoomStatusPageExpanderBodyBackground2 = RoomStatusPageExpanderBodyBackground;
                    settingHasChanged = true;
                }
                break;
            // Slot 3 follows the same comparisons, writing into the fields suffixed 3.
            case 3:
                if (userConfig.PageTitleBarBackground3 != PageTitleBarBackground)
                {
                    userConfig.PageTitleBarBackground3 = PageTitleBarBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageBackground3 != PageBackground)
                {
                    userConfig.PageBackground3 = PageBackground;
                    // Refreshes the slot-3 swatch when its page background changes.
                    DefaultSystemStyle3PageBackground = PageBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageFontSize3 != PageFontSize)
                {
                    userConfig.PageFontSize3 = PageFontSize;
                    settingHasChanged = true;
                }
                if (userConfig.PageTitleForeground3 != PageTitleForeground)
                {
                    userConfig.PageTitleForeground3 = PageTitleForeground;
                    settingHasChanged = true;
                }
                if (userConfig.PageFormBackground3 != PageFormBackground)
                {
                    userConfig.PageFormBackground3 = PageFormBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageButtonBackground3 != PageButtonBackground)
                {
                    userConfig.PageButtonBackground3 = PageButtonBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageDataGridBackground3 != PageDataGridBackground)
                {
                    userConfig.PageDataGridBackground3 = PageDataGridBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageTabHeaderBackground3 != PageTabHeaderBackground)
                {
                    userConfig.PageTabHeaderBackground3 = PageTabHeaderBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageTabHeaderForeground3 != PageTabHeaderForeground)
                {
                    userConfig.PageTabHeaderForeground3 = PageTabHeaderForeground;
                    settingHasChanged = true;
                }
                // Saved into LeftMenuTabStyle3, so DefaultSystemStyle3 restores this left-menu id.
                if (userConfig.LeftMenuTabStyle3 != LeftMenuTabStyle)
                {
                    userConfig.LeftMenuTabStyle3 = LeftMenuTabStyle;
                    settingHasChanged = true;
                }
                if (userConfig.LeftMenuTabBackground3 != LeftMenuTabBackground)
                {
                    userConfig.LeftMenuTabBackground3 = LeftMenuTabBackground;
                    settingHasChanged = true;
                }
                if (userConfig.LeftMenuTabForeground3 != LeftMenuTabForeground)
                {
                    userConfig.LeftMenuTabForeground3 = LeftMenuTabForeground;
                    settingHasChanged = true;
                }
                if (userConfig.LeftMenuTabSelectionBackground3 != LeftMenuTabSelectionBackground)
                {
                    userConfig.LeftMenuTabSelectionBackground3 = LeftMenuTabSelectionBackground;
                    settingHasChanged = true;
                }
                if (userConfig.MainPageTopBackground3 != MainPageTopBackground)
                {
                    userConfig.MainPageTopBackground3 = MainPageTopBackground;
                    settingHasChanged = true;
                }
                if (userConfig.MainPageBottomBackground3 != MainPageBottomBackground)
                {
                    userConfig.MainPageBottomBackground3 = MainPageBottomBackground;
                    settingHasChanged = true;
                }
                if (userConfig.RoomStatusPageExpanderHeaderBackground3 != RoomStatusPageExpanderHeaderBackground)
                {
                    userConfig.RoomStatusPageExpanderHeaderBackground3 = RoomStatusPageExpanderHeaderBackground;
                    settingHasChanged = true;
                }
                if (userConfig.RoomStatusPageExpanderBodyBackground3 != RoomStatusPageExpanderBodyBackground)
                {
                    userConfig.RoomStatusPageExpanderBodyBackground3 = RoomStatusPageExpanderBodyBackground;
                    settingHasChanged = true;
                }
                break;
            // Slot 4, the custom slot, follows the same comparisons, writing into the fields
            // suffixed 4.
            case 4:
                if (userConfig.PageTitleBarBackground4 != PageTitleBarBackground)
                {
                    userConfig.PageTitleBarBackground4 = PageTitleBarBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageBackground4 != PageBackground)
                {
                    userConfig.PageBackground4 = PageBackground;
                    // Refreshes the custom swatch when its page background changes.
                    CustomSystemStylePageBackground = PageBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageFontSize4 != PageFontSize)
                {
                    userConfig.PageFontSize4 = PageFontSize;
                    settingHasChanged = true;
                }
                if (userConfig.PageTitleForeground4 != PageTitleForeground)
                {
                    userConfig.PageTitleForeground4 = PageTitleForeground;
                    settingHasChanged = true;
                }
                if (userConfig.PageFormBackground4 != PageFormBackground)
                {
                    userConfig.PageFormBackground4 = PageFormBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageButtonBackground4 != PageButtonBackground)
                {
                    userConfig.PageButtonBackground4 = PageButtonBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageDataGridBackground4 != PageDataGridBackground)
                {
                    userConfig.PageDataGridBackground4 = PageDataGridBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageTabHeaderBackground4 != PageTabHeaderBackground)
                {
                    userConfig.PageTabHeaderBackground4 = PageTabHeaderBackground;
                    settingHasChanged = true;
                }
                if (userConfig.PageTabHeaderForeground4 != PageTabHeaderForeground)
                {
                    userConfig.PageTabHeaderForeground4 = PageTabHeaderForeground;
                    settingHasChanged = true;
                }
                // Saved into LeftMenuTabStyle4, so CustomSystemStyle restores this left-menu id.
                if (userConfig.LeftMenuTabStyle4 != LeftMenuTabStyle)
                {
                    userConfig.LeftMenuTabStyle4 = LeftMenuTabStyle;
                    settingHasChanged = true;
                }
                if (userConfig.LeftMenuTabBackground4 != LeftMenuTabBackground)
                {
                    userConfig.LeftMenuTabBackground4 = LeftMenuTabBackground;
                    settingHasChanged = true;
                }
                if (userConfig.LeftMenuTabForeground4 != LeftMenuTabForeground)
                {
                    userConfig.LeftMenuTabForeground4 = LeftMenuTabForeground;
                    settingHasChanged = true;
                }
                if (userConfig.LeftMenuTabSelectionBackground4 != LeftMenuTabSelectionBackground)
                {
                    userConfig.LeftMenuTabSelectionBackground4 = LeftMenuTabSelectionBackground;
                    settingHasChanged = true;
                }
                if (userConfig.MainPageTopBackground4 != MainPageTopBackground)
                {
                    userConfig.MainPageTopBackground4 = MainPageTopBackground;
                    settingHasChanged = true;
                }
                if (userConfig.MainPageBottomBackground4 != MainPageBottomBackground)
                {
                    userConfig.MainPageBottomBackground4 = MainPageBottomBackground;
                    settingHasChanged = true;
                }
                if (userConfig.RoomStatusPageExpanderHeaderBackground4 != RoomStatusPageExpanderHeaderBackground)
                {
                    userConfig.RoomStatusPageExpanderHeaderBackground4 = RoomStatusPageExpanderHeaderBackground;
                    settingHasChanged = true;
                }
                if (userConfig.RoomStatusPageExpanderBodyBackground4 != RoomStatusPageExpanderBodyBackground)
                {
                    userConfig.RoomStatusPageExpanderBodyBackground4 = RoomStatusPageExpanderBodyBackground;
                    settingHasChanged = true;
                }
                break;
        }
        // When nothing differed, neither the save nor the publish below runs. When anything
        // differed, all eighteen values are copied to SystemStyleService, not only the changed
        // ones, so the service ends up matching the form.
        if (settingHasChanged)
        {
            // The save is awaited before the service is updated. If it throws, SystemStyleService
            // keeps its old values and the line that clears ApplyIsEnabled is never reached.
            await _userConfigService.SaveConfigAsync(userConfig);
            SystemStyleService.SystemStyle = SystemStyle;
            SystemStyleService.PageTitleBarBackground = PageTitleBarBackground;
            SystemStyleService.PageBackground = PageBackground;
            SystemStyleService.PageFontSize = PageFontSize;
            SystemStyleService.PageTitleForeground = PageTitleForeground;
            SystemStyleService.PageFormBackground = PageFormBackground;
            SystemStyleService.PageButtonBackground = PageButtonBackground;
            SystemStyleService.PageDataGridBackground = PageDataGridBackground;
            SystemStyleService.PageTabHeaderBackground = PageTabHeaderBackground;
            SystemStyleService.PageTabHeaderForeground = PageTabHeaderForeground;
            SystemStyleService.LeftMenuTabStyle = LeftMenuTabStyle;
            SystemStyleService.LeftMenuTabBackground = LeftMenuTabBackground;
            SystemStyleService.LeftMenuTabForeground = LeftMenuTabForeground;
            SystemStyleService.LeftMenuTabSelectionBackground = LeftMenuTabSelectionBackground;
            SystemStyleService.MainPageTopBackground = MainPageTopBackground;
            SystemStyleService.MainPageBottomBackground = MainPageBottomBackground;
            SystemStyleService.RoomStatusPageExpanderHeaderBackground = RoomStatusPageExpanderHeaderBackground;
            SystemStyleService.RoomStatusPageExpanderBodyBackground = RoomStatusPageExpanderBodyBackground;
        }
        // Cleared even when no difference was found, so a no-op Apply also disables the button
        // state.
        ApplyIsEnabled = false;
    }

    /// <summary>
    /// 确定命令
    /// </summary>
    [RelayCommand]
    async Task Ok()
    {
        // Apply has no result, so the window closes whether or not anything was saved. If Apply
        // throws, the close below is skipped. View must be a Window for the cast to succeed.
        await Apply();
        ((Window)View).Close();
    }

    /// <summary>
    /// 关闭视图命令
    /// </summary>
    [RelayCommand]
    void CloseView()
    {
        ((Window)View).Close();
    }

    // EVENT HANDLERS *******************************
    partial void OnSystemStyleChanged(int? oldValue, int? newValue)
    {
        // The generated setter calls this hook only when the new value differs from the old one.
        // Every editable style property has a hook like it, and together they keep ApplyIsEnabled
        // true after any edit, a style command or a preset.
        SetApplyIsEnabled();
    }

    partial void OnPageTitleBarBackgroundChanged(string? oldValue, string? newValue)
    {
        SetApplyIsEnabled();
    }

    /// <summary>
    /// A page background change enables Apply. The swatch for the slot is updated only once Apply
    /// saves the change.
    /// </summary>
    partial void OnPageBackgroundChanged(string? oldValue, string? newValue)
    {
        SetApplyIsEnabled();
    }

    /// <summary>
    /// The font size is nullable, so clearing it to null also counts as a change.
    /// </summary>
    partial void OnPageFontSizeChanged(int? oldValue, int? newValue)
    {
        SetApplyIsEnabled();
    }

    partial void OnPageTitleForegroundChanged(string? oldValue, string? newValue)
    {
        SetApplyIsEnabled();
    }

    partial void OnPageFormBackgroundChanged(string? oldValue, string? newValue)
    {
        SetApplyIsEnabled();
    }

    partial void OnPageButtonBackgroundChanged(string? oldValue, string? newValue)
    {
        SetApplyIsEnabled();
    }

    partial void OnPageDataGridBackgroundChanged(string? oldValue, string? newValue)
    {
        SetApplyIsEnabled();
    }

    partial void OnPageTabHeaderBackgroundChanged(string? oldValue, string? newValue)
    {
        SetApplyIsEnabled();
    }

    partial void OnPageTabHeaderForegroundChanged(string? oldValue, string? newValue)
    {
        SetApplyIsEnabled();
    }

    /// <summary>
    /// Beyond enabling Apply, this hook keeps the left-menu radio flags in step with the id,
    /// whichever command or load step changed it.
    /// </summary>
    partial void OnLeftMenuTabStyleChanged(int? oldValue, int? newValue)
    {
        SetApplyIsEnabled();
        // Only the matching flag is set to true; the others are not cleared here. A null id, or
        // one outside 1 to 4, checks nothing.
        switch (LeftMenuTabStyle)
        {
            case 1:
                DefaultLeftMenuTabStyle1IsChecked = true; break;
            case 2:
                DefaultLeftMenuTabStyle2IsChecked = true; break;
            case 3:
                DefaultLeftMenuTabStyle3IsChecked = true; break;
            case 4:
                CustomLeftMenuTabStyleIsChecked = true; break;
        }
    }

    /// <summary>
    /// Changing the left-menu colours by hand does not change LeftMenuTabStyle. The edited colours
    /// are saved under whatever id is current.
    /// </summary>
    partial void OnLeftMenuTabBackgroundChanged(string? oldValue, string? newValue)
    {
        SetApplyIsEnabled();
    }

    partial void OnLeftMenuTabForegroundChanged(string? oldValue, string? newValue)
    {
        SetApplyIsEnabled();
    }

    partial void OnLeftMenuTabSelectionBackgroundChanged(string? oldValue, string? newValue)
    {
        SetApplyIsEnabled();
    }

    partial void OnMainPageTopBackgroundChanged(string? oldValue, string? newValue)
    {
        SetApplyIsEnabled();
    }

    partial void OnMainPageBottomBackgroundChanged(string? oldValue, string? newValue)
    {
        SetApplyIsEnabled();
    }

    partial void OnRoomStatusPageExpanderHeaderBackgroundChanged(string? oldValue, string? newValue)
    {
        SetApplyIsEnabled();
    }

    /// <summary>
    /// As with every hook here, the change is held only in this view model until Apply or Ok writes
    /// it to the config and publishes it to SystemStyleService.
    /// </summary>
    partial void OnRoomStatusPageExpanderBodyBackgroundChanged(string? oldValue, string? newValue)
    {
        SetApplyIsEnabled();
    }
    #endregion
}
