/*
 * Backs the room status settings window. Loaded copies the per-user layout values (cell size,
 * grouping mode, icon hint) and the shared room-state colors into bindable properties. Apply
 * writes back only the values that differ: user values go through one save call on the user config
 * service, and each changed color is posted to the server on its own as a system variable. Every
 * edit re-enables Apply. When anything changed, the open room status view, if there is one, is
 * told to reload its settings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using Furion;
using Furion.Localization;
using Furion.UnifyResult;
using Infrastructure.Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels;
using WinWpf.Shared.ViewModels.Base;
using Color = System.Windows.Media.Color;

namespace ObdaNo.Shared.ViewModels.Mains.RoomStatus;

public partial class RoomStatusSettingViewModel(
    HttpClient httpClient,
    SystemConfigService systemConfigService,
    UserConfigService userConfigService) : ViewModelBase
{
    /// <summary>
    /// 房间界面高度
    /// </summary>
    [ObservableProperty] private double roomHeight;

    /// <summary>
    /// 房间界面宽度
    /// </summary>
    [ObservableProperty] private double roomWidth;

    /// <summary>
    /// 分组方式
    /// </summary>
    [ObservableProperty] private ObservableCollection<string> groupByModes = [];

    /// <summary>
    ///  选的中分组方式
    /// </summary>
    [ObservableProperty] private int selectedGroupByMode;

    /// <summary>
    /// 空净房间的显示背景色
    /// </summary>
    [ObservableProperty] private string? vacantCleanBackground = "Green";

    /// <summary>
    /// 空脏房间的显示背景色
    /// </summary>
    [ObservableProperty] private string? vacantDirtyBackground = "Gray";

    /// <summary>
    /// 有客入住房间的显示背景色
    /// </summary>
    [ObservableProperty] private string? occupyBackground = "BlueViolet";

    /// <summary>
    /// 维护中房间的显示背景色
    /// </summary>
    [ObservableProperty] private string? maintainingBackground = "YellowGreen";

    /// <summary>
    /// 显示图标提示
    /// </summary>
    [ObservableProperty]
    public partial bool ShowIconHint { get; set; }

    /// <summary>
    /// Filled in Loaded. Apply compares the edited colors against it, so Apply needs Loaded to have
    /// run first.
    /// </summary>
    public SystemConfig SystemConfig { get; set; }

    /// <summary>
    /// Apply changes this object's fields in place and then passes the same object to
    /// SaveConfigAsync.
    /// </summary>
    public UserConfig UserConfig { get; set; }

    public override async Task Loaded(object? sender, RoutedEventArgs e)
    {
        // Item order matters because the selected index is bound as the integer value of
        // ViewRoomGroupByMode. Index 0 and index 1 must match that enum's numbering.
        GroupByModes.AddRange([L.Text["按楼层分组"], L.Text["按楼栋分组"]]);
        // 在设置界面，会使用到房间管理那边的房间单元格尺寸，但是当显示主窗口后，那边还没初始化好UserConfig
        UserConfig = await userConfigService.GetConfigAsync();
        // A missing (null) icon-hint flag is shown as unchecked.
        ShowIconHint = UserConfig.ShowIconHintPanel ?? false;
        RoomHeight = UserConfig.RoomHeight;
        RoomWidth = UserConfig.RoomWidth;
        SelectedGroupByMode = (int)UserConfig.ViewRoomGroupByMode;
        SystemConfig = await systemConfigService.GetConfigAsync();

        // Stored colors are shown as hex strings. Apply compares against the same conversion, so a
        // color the user did not touch sends no request.
        VacantCleanBackground = SystemConfig.RoomStatus_EmptyRoomColor.ToHexColor();
        VacantDirtyBackground = SystemConfig.RoomStatus_DirtyRoomColor.ToHexColor();
        OccupyBackground = SystemConfig.RoomStatus_CheckinedRoomColor.ToHexColor();
        MaintainingBackground = SystemConfig.RoomStatus_RepairingRoomColor.ToHexColor();
        // Setting the properties above fires their change handlers, and each handler turns Apply
        // on. Resetting it here keeps the button off until the user actually edits something.
        ApplyIsEnabled = false;

    }

    [RelayCommand]
    private async Task Apply()
    {
        // One flag covers both groups of settings. It decides whether the user config is saved
        // and, at the end, whether the room status view is notified.
        bool settingHasChanged = false;

        if (UserConfig.ShowIconHintPanel != ShowIconHint)
        {
            settingHasChanged = true;
            UserConfig.ShowIconHintPanel = ShowIconHint;
        }
        if (UserConfig.RoomHeight != RoomHeight)
        {
            settingHasChanged = true;
            UserConfig.RoomHeight = RoomHeight;
        }
        if (UserConfig.RoomWidth != RoomWidth)
        {
            settingHasChanged = true;
            UserConfig.RoomWidth = RoomWidth;
        }
        if ((int)UserConfig.ViewRoomGroupByMode != SelectedGroupByMode)
        {
            settingHasChanged = true;
            UserConfig.ViewRoomGroupByMode = (ViewRoomGroupByMode)SelectedGroupByMode;
        }
        // User settings are saved before any color is posted, so they are already stored if a
        // later color request fails.
        if (settingHasChanged)
        {
            await userConfigService.SaveConfigAsync(UserConfig);
        }

        // Each color is a separate AddOrUpdate call under group RoomStatus. FromHtml accepts a
        // color name or a hex string, and ToArgb packs alpha, red, green and blue into a signed
        // int. For example, "#FF0000" becomes 0xFFFF0000 and is stored as "-65536".
        if (VacantCleanBackground != SystemConfig.RoomStatus_EmptyRoomColor.ToHexColor())
        {
            settingHasChanged = true;
            var v = new SysVarDefine
            {
                GroupID = "RoomStatus",
                VarName = "EmptyRoomColor",
                VarValue = ColorTranslator.FromHtml(VacantCleanBackground).ToArgb().ToString()
            };
            var result = await httpClient.PostJsonAsync<SysVarDefine, int>("/Api/SysVarDefine/AddOrUpdate",
                v);

            // A failed post shows the errors and stops. The remaining colors are not sent, the
            // view is not notified and Apply stays enabled.
            if (!result.Succeeded)
            {
                await View!.ShowError(result.Errors, "Error");
                return;
            }
        }
        if (VacantDirtyBackground != SystemConfig.RoomStatus_DirtyRoomColor.ToHexColor())
        {
            settingHasChanged = true;
            var v = new SysVarDefine
            {
                GroupID = "RoomStatus",
                VarName = "DirtyRoomColor",
                VarValue = ColorTranslator.FromHtml(VacantDirtyBackground).ToArgb().ToString()
            };
            var result = await httpClient.PostJsonAsync<SysVarDefine, int>("/Api/SysVarDefine/AddOrUpdate",
                v);

            if (!result.Succeeded)
            {
                await View!.ShowError(result.Errors, "Error");
                return;
            }
        }
        if (OccupyBackground != SystemConfig.RoomStatus_CheckinedRoomColor.ToHexColor())
        {
            settingHasChanged = true;
            var v = new SysVarDefine
            {
                GroupID = "RoomStatus",
                VarName = "CheckinedRoomColor",
                VarValue = ColorTranslator.FromHtml(OccupyBackground).ToArgb().ToString()
            };
            var result = await httpClient.PostJsonAsync<SysVarDefine, int>("/Api/SysVarDefine/AddOrUpdate",
                v);

            if (!result.Succeeded)
            {
                await View!.ShowError(result.Errors, "Error");
                return;
            }
        }
        if (MaintainingBackground != SystemConfig.RoomStatus_RepairingRoomColor.ToHexColor())
        {
            settingHasChanged = true;
            var v = new SysVarDefine
            {
                GroupID = "RoomStatus",
                VarName = "RepairingRoomColor",
                VarValue = ColorTranslator.FromHtml(MaintainingBackground).ToArgb().ToString()
            };
            var result = await httpClient.PostJsonAsync<SysVarDefine, int>("/Api/SysVarDefine/AddOrUpdate",
                v);

            if (!result.Succeeded)
            {
                await View!.ShowError(result.Errors, "Error");
                return;
            }
        }

        // Skipped when no room status view instance exists.
        if (settingHasChanged && RoomStatusViewModel.Instance is not null)
        {
            await RoomStatusViewModel.Instance.SettingHasChanged();
        }

        ApplyIsEnabled = false;
    }

    /// <summary>
    /// Closes the window after Apply finishes, including when Apply returned early after a failed
    /// color post. View must be a Window for the cast to succeed.
    /// </summary>
    [RelayCommand]
    private async Task OkAsync()
    {
        await Apply();
        ((Window)View!).Close();
    }

    /// <summary>
    /// Each editable property's change handler re-enables Apply, which is why Loaded turns it off
    /// again after filling the properties.
    /// </summary>
    partial void OnRoomHeightChanged(double oldValue, double newValue)
    {
        ApplyIsEnabled = true;
    }

    partial void OnRoomWidthChanged(double oldValue, double newValue)
    {
        ApplyIsEnabled = true;
    }

    partial void OnSelectedGroupByModeChanged(int oldValue, int newValue)
    {
        ApplyIsEnabled = true;
    }

    partial void OnVacantCleanBackgroundChanged(string? oldValue, string? newValue)
    {
        ApplyIsEnabled = true;
    }

    partial void OnVacantDirtyBackgroundChanged(string? oldValue, string? newValue)
    {
        ApplyIsEnabled = true;
    }

    partial void OnOccupyBackgroundChanged(string? oldValue, string? newValue)
    {
        ApplyIsEnabled = true;
    }

    partial void OnMaintainingBackgroundChanged(string? oldValue, string? newValue)
    {
        ApplyIsEnabled = true;
    }

    /// <summary>
    /// Bound to the Apply button's enabled state. It is cleared by Loaded and by an Apply that runs
    /// to the end.
    /// </summary>
    [ObservableProperty]
    public partial bool ApplyIsEnabled { get; set; }

    partial void OnShowIconHintChanged(bool oldValue, bool newValue)
    {
        ApplyIsEnabled = true;
    }
}
