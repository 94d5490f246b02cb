/*
 * Keeps the room-status board in step with settings, filters and live server pushes. Loaded fills
 * the colours, sizes, filter lists, room data and menu permissions, then subscribes to hub
 * messages; Closed removes those subscriptions and clears the static Instance. Pushed updates go
 * through UpdateGroupData, which adds or removes a room in RoomStatusGroupData according to the
 * current status filter. Each filter's change callback reloads the data. The selection callback
 * builds the side hint or bill-room panel and forwards the room name to the express check-in view
 * model.
 */
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Collections;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Application.Contracts.Dtos;

using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Dtos.RoomType;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;

using ObdaNo.Shared.ViewModels.Mains.ExpressCheckIns;

using Furion.Localization;
using Furion.UnifyResult;

using Infrastructure.Shared.Extensions;
using Microsoft.AspNetCore.SignalR.Client;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.Mains.RoomStatus
{
    public partial class RoomStatusViewModel
    {
        private async Task<bool> HasBuildingPower(string buildingCode)
        {
            ResultDto<string> result = await _sysPowerServices.GetBuildingPower(buildingCode);
            // Returns true as soon as the service reports success; otherwise the service's errors
            // are shown to the user and false is returned.
            if (result.Succeeded)
            {
                return true;
            }
            await View.ShowError(result.Errors, "Error");
            return false;
        }

        public MouseButtonEventHandler RoomStatusViewBorder_OnPreviewMouseDown { get; }

        /// <summary>
        /// 房态颜色 (SystemConfig)
        /// </summary>
        [ObservableProperty]
        private string? _vacantCleanBackground;
        /// <summary>
        /// Each [ObservableProperty] field gets a generated property that raises change
        /// notification. These colour properties hold hex strings taken from SystemConfig.
        /// </summary>
        [ObservableProperty]
        private string? _vacantDirtyBackground;
        [ObservableProperty]
        private string? _occupyBackground;
        [ObservableProperty]
        private string? _maintainingBackground;

        /// <summary>
        /// 图标提示面板与房间尺寸 (UserConfig)
        /// </summary>
        [ObservableProperty]
        private Visibility _showIconHint;
        /// <summary>
        /// Room tile size, read from UserConfig in Loaded and SettingHasChanged.
        /// </summary>
        [ObservableProperty]
        private double _roomHeight;
        [ObservableProperty]
        private double _roomWidth;

        public override async Task Loaded(object sender, EventArgs e)
        {
            // Published first, so ExpressCheckInViewModel and other callers can reach this
            // instance while it is loaded. Closed sets it back to null.
            Instance = this;

            SystemConfig systemSetting = await _systemConfigService.GetConfigAsync();
            // Each stored colour is converted with ToHexColor so the view can bind to a string.
            VacantCleanBackground = systemSetting.RoomStatus_EmptyRoomColor.ToHexColor();
            VacantDirtyBackground = systemSetting.RoomStatus_DirtyRoomColor.ToHexColor();
            OccupyBackground = systemSetting.RoomStatus_CheckinedRoomColor.ToHexColor();
            MaintainingBackground = systemSetting.RoomStatus_RepairingRoomColor.ToHexColor();

            // UserConfig must be set before any grouping happens, because GetGroupKey reads its
            // ViewRoomGroupByMode.
            UserConfig = await _userConfigService.GetConfigAsync();
            // A null ShowIconHintPanel counts as false, so the panel is collapsed.
            ShowIconHint = UserConfig.ShowIconHintPanel.GetValueOrDefault() ? Visibility.Visible : Visibility.Collapsed;
            RoomHeight = UserConfig.RoomHeight;
            RoomWidth = UserConfig.RoomWidth;

            // The target collections are cleared and refilled from a snapshot array of the source
            // items.
            CalcPriceTypes.ClearAll().AddRange(_calcPriceType.Items.ToArray());
            BillStatus.ClearAll().AddRange(_billRoomStatus.Items.ToArray());
            // The room types, buildings and remarks are loaded before the first GetRoomStatusData
            // call.
            await ReadRoomType();
            await ReadBuilding();
            ReadRemark();

            await GetRoomStatusData();
            RoomInfoHint = L.Text["请选择一个房间发卡"];

            // Each menu item is enabled only if the current user holds the matching function
            // permission. The checks are awaited one after another.
            MenuViewBillInfoIsEnabled = await HasPower(SysFunctionsConsts.客单查看);
            MenuChangeTimeIsEnabled = await HasPower(SysFunctionsConsts.更改有效期);
            MenuReIssueCardIsEnabled = await HasPower(SysFunctionsConsts.补卡);
            MenuChangeRoomIsEnabled = await HasPower(SysFunctionsConsts.更换客房);
            MenuAddRoomIsEnabled = await HasPower(SysFunctionsConsts.加房);
            MenuCheckOutIsEnabled = await HasPower(SysFunctionsConsts.退房_回收卡片);
            MenuCheckOutNoCardIsEnabled = await HasPower(SysFunctionsConsts.无卡退房);
            MenuCheckInIsEnabled = await HasPower(SysFunctionsConsts.入住发卡);
            MenuCheckInRecordIsEnabled = await HasPower(SysFunctionsConsts.查看历史单据);

            // A single permission enables all three change-room-status menu items.
            MenuChangeToMaintainingIsEnabled = await HasPower(SysFunctionsConsts.更改房态);
            MenuChangeToVacantDirtyIsEnabled = MenuChangeToMaintainingIsEnabled;
            MenuChangeToVacantCleanIsEnabled = MenuChangeToMaintainingIsEnabled;
            // Hub handlers are registered last, so pushed changes can only arrive once the initial
            // data and UserConfig are in place.
            RegisterHubHandler();
        }

        public override async Task Closed(object sender, EventArgs e)
        {
            Instance = null;
            // HubConnection.Remove drops every handler registered under that method name. This
            // keeps a later Loaded from stacking duplicate handlers.
            _hubClient.Connection?.Remove("OnRoomInfoChanged");
            _hubClient.Connection?.Remove("OnEntityChanged");
            await base.Closed(sender, e);
        }

        /// <summary>
        /// Re-reads only the colours, icon hint, tile size and grouping mode, then reloads the room
        /// data. Filter lists and permissions are not refreshed.
        /// </summary>
        public async Task SettingHasChanged()
        {
            SystemConfig systemSetting = await _systemConfigService.GetConfigAsync();
            VacantCleanBackground = systemSetting.RoomStatus_EmptyRoomColor.ToHexColor();
            VacantDirtyBackground = systemSetting.RoomStatus_DirtyRoomColor.ToHexColor();
            OccupyBackground = systemSetting.RoomStatus_CheckinedRoomColor.ToHexColor();
            MaintainingBackground = systemSetting.RoomStatus_RepairingRoomColor.ToHexColor();
            UserConfig = await _userConfigService.GetConfigAsync();
            ShowIconHint = UserConfig.ShowIconHintPanel.GetValueOrDefault() ? Visibility.Visible : Visibility.Collapsed;

            RoomHeight = UserConfig.RoomHeight;
            RoomWidth = UserConfig.RoomWidth;
            await GetRoomStatusData();
        }

        private void RegisterHubHandler()
        {
            _hubClient.Connection?.On<RoomInfoLog>("OnRoomInfoChanged", OnRoomInfoChanged);
            _hubClient.Connection?.On<string>("OnEntityChanged", OnEntityChanged);
        }

        private async Task OnEntityChanged(string entityName)
        {
            switch (entityName)
            {
                case nameof(RoomType):
                    // InvokeAsync with an async method yields an operation whose result is the
                    // method's Task. The first await unwraps that Task and the second waits for
                    // the reload itself, so its exceptions surface here.
                    await await View.Dispatcher.InvokeAsync(ReadRoomType);
                    break;
                case nameof(Building):
                    await await View.Dispatcher.InvokeAsync(ReadBuilding);
                    break;
            }
        }

        /// <summary>
        /// Gets the group key of a RoomStatusDto: building code and layer number, or building code only.
        /// </summary>
        /// <param name="roomStatusDto">The room status.</param>
        private string GetGroupKey(RoomStatusDto roomStatusDto)
        {
            // Example: bc "A" and lc 3 give "A-3" in the by-building-and-floor mode; in any other
            // mode the key is "A-All".
            return UserConfig.ViewRoomGroupByMode == ViewRoomGroupByMode.按楼栋_按楼层分组
                ? roomStatusDto.bc + "-" + roomStatusDto.lc
                : roomStatusDto.bc + "-All";
        }

        /// <summary>
        /// Gets the first group and index in RoomStatusGroupData that matches the key of the given RoomStatusDto.
        /// </summary>
        /// <param name="roomStatusDto">The room status.</param>
        private (ObservableGroup<string, RoomStatusDto>?, int) GetFirstGroupOrDefault(RoomStatusDto roomStatusDto)
        {
            string key = GetGroupKey(roomStatusDto);

            // This is a linear scan, and the first group with an equal key wins.
            for (int i = 0; i < RoomStatusGroupData.Count; i++)
            {
                ObservableGroup<string, RoomStatusDto> group = RoomStatusGroupData[i];
                if (group.Key == key)
                {
                    return (group, i);
                }
            }

            // The (null, -1) result means no group has this key. Callers only test the group for
            // null.
            return (null, -1);
        }

        private void AddToGroup(RoomStatusDto roomStatusDto)
        {
            // The group collections are changed synchronously on the view's dispatcher thread,
            // whichever thread the update came from.
            View.Dispatcher.Invoke(() =>
            {
                (ObservableGroup<string, RoomStatusDto>? firstRoom, int index) = GetFirstGroupOrDefault(roomStatusDto);
                if (firstRoom != null)
                {
                    firstRoom.Add(roomStatusDto);
                }
                else
                {
                    ObservableGroup<string, RoomStatusDto> newGroup = new ObservableGroup<string, RoomStatusDto>(GetGroupKey(roomStatusDto))
                    {
                        roomStatusDto
                    };
                    RoomStatusGroupData.Add(newGroup);
                    // The collection is rebuilt sorted by key rather than having the new group
                    // inserted in place. Keys compare as strings, so "A-10" sorts before "A-2".
                    RoomStatusGroupData = new ObservableCollection<ObservableGroup<string, RoomStatusDto>>(RoomStatusGroupData.OrderBy(i => i.Key));
                }
            });
        }

        private void UpdateGroupData(RoomStatusDto updatedRoomStatus)
        {
            // A value of -1 leaves group membership untouched, and only the selection refresh
            // below runs.
            int statusCodeFilterValue = GetCurrentSelectedRoomStatusCode();
            if (statusCodeFilterValue != -1)
            {
                // A null sc never matches. Example: with filter 3, a room whose sc is now 0 is
                // removed from its group, and one whose sc is 3 is added.
                bool statusChanged = (int?)updatedRoomStatus.sc == statusCodeFilterValue;
                if (!statusChanged)
                {
                    RemoveFromGroup(updatedRoomStatus);
                }
                else
                {
                    AddToGroup(updatedRoomStatus);
                }
            }

            // If the pushed room is the selected one, the selection callback is re-run with the
            // same object as old and new value. This rebuilds the hint or bill panel from the new
            // data.
            if (SelectedRoomStatus != null && SelectedRoomStatus.Id == updatedRoomStatus.Id)
            {
                View.Dispatcher.Invoke(() => { OnSelectedRoomStatusChanged(SelectedRoomStatus, SelectedRoomStatus); });
            }
        }

        private void RemoveFromGroup(RoomStatusDto roomStatusDto)
        {
            View.Dispatcher.Invoke(() =>
            {
                (ObservableGroup<string, RoomStatusDto>? firstRoom, int index) = GetFirstGroupOrDefault(roomStatusDto);
                if (firstRoom != null)
                {
                    // A room whose key has no group is silently ignored.
                    firstRoom.Remove(roomStatusDto);
                }
            });
        }

        /// <summary>
        /// 当筛选后的类型发生变化时触发（由属性绑定自动调用）
        /// </summary>
        async partial void OnSelectedRoomTypeChanged(RoomType? oldValue, RoomType? newValue)
        {
            try
            {
                // Clearing the filter (null) does not reload; only a real selection does.
                if (newValue == null) return;
                await GetRoomStatusData();
            }
            catch (Exception e)
            {
                await View.ShowError(e.Message);
            }
        }

        /// <summary>
        /// 当选择的建筑变化时触发
        /// </summary>
        async partial void OnSelectedBuildingChanged(Building? oldValue, Building? newValue)
        {
            try
            {
                if (newValue == null) return;
                // Changing the building reloads its floor list instead of the room data directly.
                await LoadBuildingLayers();
            }
            catch (Exception e)
            {
                // Async void callbacks cannot pass exceptions to the binding, so failures are
                // shown in the view.
                await View.ShowError(e.Message);
            }
        }

        /// <summary>
        /// 当选择的楼层变化时触发
        /// </summary>
        async partial void OnSelectedBuildingLayerChanged(BuildingLayer? oldValue, BuildingLayer? newValue)
        {
            try
            {
                if (newValue == null) return;
                await GetRoomStatusData();
            }
            catch (Exception e)
            {
                await View.ShowError(e.Message);
            }
        }

        /// <summary>
        /// 当选择的备注变化时触发
        /// </summary>
        async partial void OnSelectedRemarkChanged(string? oldValue, string? newValue)
        {
            try
            {
                if (newValue == null) return;
                await GetRoomStatusData();
            }
            catch (Exception e)
            {
                await View.ShowError(e.Message);
            }
        }

        /// <summary>
        /// 当选择的房间名变化时触发
        /// </summary>
        async partial void OnRoomNameChanged(string? oldValue, string? newValue)
        {
            try
            {
                // Unlike the other filters, this one also reloads when the name becomes null.
                await GetRoomStatusData();
            }
            catch (Exception e)
            {
                await View.ShowError(e.Message);
            }
        }

        /// <summary>
        /// 当选择的房间变化时触发
        /// </summary>
        async partial void OnSelectedRoomStatusChanged(RoomStatusDto? oldValue, RoomStatusDto? newValue)
        {
            try
            {
                // This flag acts as a re-entrancy guard. Assigning SelectedRoomStatus below would
                // otherwise raise this callback again inside itself. Every exit path sets it back
                // to true, including the catch block.
                if (!_canEntryCallBack) return;
                _canEntryCallBack = false;

                // The ic flag is cleared on the old room and set on the new one. When
                // UpdateGroupData passes the same object as both values, it is cleared and then
                // set again, so it ends up true.
                if (oldValue != null && oldValue.ic)
                {
                    oldValue.ic = false;
                }

                if (newValue != null && !newValue.ic)
                {
                    newValue.ic = true;
                }

                // This only takes effect when the property is still null, for example when the
                // callback is invoked directly rather than by the setter.
                if (SelectedRoomStatus == null)
                {
                    SelectedRoomStatus = newValue;
                }

                if (SelectedRoomStatus == null)
                {
                    RoomInfoHint = L.Text["请选择一个房间发卡"];
                    RoomInfoHintVisibility = Visibility.Visible;
                    BillRoomsVisibility = Visibility.Collapsed;
                    _canEntryCallBack = true;
                    return;
                }

                StringBuilder hint = new StringBuilder();
                // For sc 0, 2 and 3 a text hint is built, adding the start time from so, se or sl
                // when present. For sc 1 the bill-room list is shown instead. Any other value
                // leaves both panels as they were.
                switch (SelectedRoomStatus.sc)
                {
                    case 0:
                        hint.Append((string)L.Text["你选择的房间{0}为空净房", SelectedRoomStatus.rn] + Environment.NewLine);
                        if (SelectedRoomStatus.so.HasValue)
                        {
                            hint.Append((string)L.Text["开始空房时间"] + " : " + SelectedRoomStatus.so.ToString() + Environment.NewLine);
                        }
                        hint.Append(Environment.NewLine + (string)L.Text["双击此房间可办理入住登记，或者在快速入住侧边栏中按“发房卡”按纽即可"] + Environment.NewLine);
                        RoomInfoHint = hint.ToString();
                        RoomInfoHintVisibility = Visibility.Visible;
                        BillRoomsVisibility = Visibility.Collapsed;
                        break;
                    case 1:
                        await RefreshBillRooms();
                        RoomInfoHintVisibility = Visibility.Collapsed;
                        BillRoomsVisibility = Visibility.Visible;
                        break;
                    case 2:
                        hint.Append((string)L.Text["你选择的房间{0}为维修房", SelectedRoomStatus.rn] + Environment.NewLine);
                        if (SelectedRoomStatus.se.HasValue)
                        {
                            hint.Append((string)L.Text["开始维修时间"] + " : " + SelectedRoomStatus.se.ToString() + Environment.NewLine);
                        }
                        RoomInfoHint = hint.ToString();
                        RoomInfoHintVisibility = Visibility.Visible;
                        BillRoomsVisibility = Visibility.Collapsed;
                        break;
                    case 3:
                        hint.Append((string)L.Text["你选择的房间{0}为空脏房", SelectedRoomStatus.rn] + Environment.NewLine);
                        if (SelectedRoomStatus.sl.HasValue)
                        {
                            hint.Append((string)L.Text["开始打扫时间"] + " : " + SelectedRoomStatus.sl.ToString() + Environment.NewLine);
                        }
                        RoomInfoHint = hint.ToString();
                        RoomInfoHintVisibility = Visibility.Visible;
                        BillRoomsVisibility = Visibility.Collapsed;
                        break;
                }

                if (ExpressCheckInViewModel.Instance != null)
                {
                    // The express check-in panel, if open, is told the selected room name along
                    // with this callback's name as the caller.
                    await ExpressCheckInViewModel.Instance.GetRoomInfo(SelectedRoomStatus.rn, nameof(OnSelectedRoomStatusChanged));
                }

                _canEntryCallBack = true;
            }
            catch (Exception e)
            {
                _canEntryCallBack = true;
                // Errors here go to the snackbar queue rather than a dialog.
                _snackbarMessageQueue.Enqueue(e.Message, true);
            }
        }
    }
}
