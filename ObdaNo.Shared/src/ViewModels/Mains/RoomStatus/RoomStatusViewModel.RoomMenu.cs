/*
 * Handles the room menu of the room-status board, all driven by the shared SelectedRoomStatus.
 * SelectRoomStatus sets that room from AllRoomStatusData and scrolls the board to its group. The
 * double-click handler and the context menu then act on it: a double-click picks an action from
 * the room's sc state code, and opening the menu first sets each item's Visibility from sc and
 * IsPlan. The view-bill, view-plan-bill and change-time commands check a user permission, then
 * open the check-in info dialog for the room's bill; the plan bill number is first looked up over
 * HTTP.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CommunityToolkit.Mvvm.Collections;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Views.BillInfos;
using ObdaNo.Shared.ViewModels.BillInfos;
using ObdaNo.Shared.Views.Mains.RoomStatus;
using System.Windows.Forms;
using LockSDK.Service.Models;
using Domain.Shared;
using Microsoft.Extensions.Hosting;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared.Extensions;
using ObdaNo.Shared.Extensions;
using Z.ExtensionMethods.VB;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.DependencyInjection;
using Furion.DependencyInjection;
using Furion.EventBus;
using Furion.FriendlyException;
using Furion.Localization;
using Furion.Logging.Extensions;
using Furion.Schedule;
using Furion.UnifyResult;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Application.Contracts.Dtos;

namespace ObdaNo.Shared.ViewModels.Mains.RoomStatus;

public partial class RoomStatusViewModel : ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
{
    // 读取房间备注
    public void ReadRemark()
    {
        // Rebuilds the remark list from scratch. A placeholder entry with TypeCode -1 goes in
        // ahead of the stored remarks, so it always sits at index 0.
        Remarks.ClearAll()
            .AddItem(new SysType() { TypeCode = -1, TypeName = "" })
            .AddRangeX(_roomRemark.Items);
    }

    // 当系统中所有房间
    public List<RoomStatusDto> AllRoomStatusData { get; set; }

    /// <summary>
    /// The toolkit generates a command property from this method for the view to bind to the list's
    /// double-click.
    /// </summary>
    [RelayCommand]
    public async Task RoomStatus_OnMouseDoubleClick()
    {
        // Any exception from the chosen menu action ends up here and is shown to the user as the
        // full exception text instead of escaping the event.
        try
        {
            if (SelectedRoomStatus is null) return;

            // sc values other than 0 to 3 fall through the switch and do nothing. For example, sc
            // 1 opens the bill, and sc 2 or 3 asks for confirmation first.
            switch (SelectedRoomStatus.sc)
            {
                // 空置
                case 0:
                    await MenuCheckIn();
                    break;
                // 占用
                case 1:
                    await MenuViewBillInfo();
                    break;
                case 2:
                case 3:
                    var dr = await View.ShowConfirm(L.Text["是否要将{0}房间转为空净房吗?", SelectedRoomStatus.rn],
                        "Question");
                    // The room is only converted when the user answers Yes. Any other answer
                    // leaves it unchanged.
                    if (dr == DialogResult.Yes) await MenuChangeToVacantClean();
                    break;
            }
        }
        catch (Exception exception)
        {
            await View.ShowError(exception.ToString(), "Error");
        }
    }

    public void SelectRoomStatus(string roomName)
    {
        // If no room has this name, SelectedRoomStatus becomes null, so earlier selections are not
        // kept.
        SelectedRoomStatus = AllRoomStatusData.FirstOrDefault(r => r.rn == roomName);
        if (SelectedRoomStatus is null) return;

        var (group, firstGroup) = GetFirstGroupOrDefault(SelectedRoomStatus);
        if (group is null) return;

        // FindName, not a cast to RoomStatusView, so the V4 and V5 boards (same element name,
        // other view classes) are found too.
        var listBox = (System.Windows.Controls.ListBox)View.FindName("RoomStatus");
        // The index from GetFirstGroupOrDefault is only used if it lies inside the list's current
        // items. When the list is empty, Count - 1 is -1, so nothing is scrolled.
        if (firstGroup <= listBox.Items.Count - 1) listBox.ScrollIntoView(listBox.Items[firstGroup]);
    }

    // 当菜单弹出事件时发生
    [RelayCommand]
    private void RoomStatus_OnContextMenuOpening(ContextMenuEventArgs e)
    {
        // 当右键点击滚动视图或者网格时，不显示上下文菜单
        // 当右键点击非房间信息的元素或分组标题时，不显示上下文菜单
        var orgin = e.OriginalSource;
        // The menu is refused when the click lands on a scroll viewer or grid background, or on a
        // Run other than the three named room text runs. It is also refused on a Border not
        // wrapping a ContentPresenter, and on the group header text.
        if (orgin is ScrollViewer or Grid or Run { Name: not ("RoomName" or "RoomTypeName" or "RoomOtherInfo") } or
            Border { Child: not ContentPresenter } or TextBlock { Name: "GroupHeader" })
        {
            RoomStatusContextMenuIsOpen = false;
            // Marking the event handled stops WPF from opening the menu. Resetting the bound flag
            // keeps the view model in step with that.
            e.Handled = true;
            return;
        }

        // 显示或隐藏某些菜单项
        SetRoomStatusContextMenuItemsVisibility();
        // The menu opens only after the item visibilities have been set, so it never shows the
        // items of the previous room.
        RoomStatusContextMenuIsOpen = true;
    }

    // 设定可见性
    private void SetRoomStatusContextMenuItemsVisibility()
    {
        // With no selected room, every item keeps the visibility it had last time.
        if (SelectedRoomStatus is null) return;

        // Worked case sc 1: the bill, time, card, change-room, add-room, both check-out and
        // check-in items show, while check-in record and the three room-state changes hide. With
        // sc 0, only check-in, check-in record, maintaining and vacant-dirty show.
        MenuViewBillInfoVisibility = SelectedRoomStatus.sc == 1
            ? Visibility.Visible
            : Visibility.Collapsed;

        // The plan-bill item depends only on IsPlan, not on sc.
        MenuViewPlanBillInfoVisibility =
            SelectedRoomStatus.IsPlan ? Visibility.Visible : Visibility.Collapsed;

        MenuChangeTimeVisibility = SelectedRoomStatus.sc == 1
            ? Visibility.Visible
            : Visibility.Collapsed;

        MenuReIssueCardVisibility = SelectedRoomStatus.sc == 1
            ? Visibility.Visible
            : Visibility.Collapsed;

        MenuChangeRoomVisibility = SelectedRoomStatus.sc == 1
            ? Visibility.Visible
            : Visibility.Collapsed;

        MenuAddRoomVisibility = SelectedRoomStatus.sc == 1
            ? Visibility.Visible
            : Visibility.Collapsed;

        MenuCheckOutVisibility = SelectedRoomStatus.sc == 1
            ? Visibility.Visible
            : Visibility.Collapsed;

        MenuCheckOutNoCardVisibility = SelectedRoomStatus.sc == 1
            ? Visibility.Visible
            : Visibility.Collapsed;

        MenuCheckInVisibility = SelectedRoomStatus.sc
            is 0
                or 1
                or 2
                or 3
            ? Visibility.Visible
            : Visibility.Collapsed;

        MenuCheckInRecordVisibility = SelectedRoomStatus.sc
            is 0
                or 2
                or 3
            ? Visibility.Visible
            : Visibility.Collapsed;

        MenuChangeToMaintainingVisibility = SelectedRoomStatus.sc
            is 0
                or 3
            ? Visibility.Visible
            : Visibility.Collapsed;

        MenuChangeToVacantDirtyVisibility = SelectedRoomStatus.sc
            is 0
                or 2
            ? Visibility.Visible
            : Visibility.Collapsed;

        MenuChangeToVacantCleanVisibility = SelectedRoomStatus.sc
            is 2
                or 3
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    // 当菜单中查看订单信息时
    [ObservableProperty]
    private bool _menuViewBillInfoIsEnabled;
    [ObservableProperty]
    private Visibility _menuViewBillInfoVisibility;
    /// <summary>
    /// The permission check runs before the room check. A denied user is stopped even when no room
    /// is selected.
    /// </summary>
    [RelayCommand]
    private async Task MenuViewBillInfo()
    {
        // 判断用户权限
        if (!await HasPower(SysFunctionsConsts.客单查看, true)) return;

        if (SelectedRoomStatus is null) return;

        var view = Ioc.Default.GetRequiredService<CheckInInfoView>();
        var viewModel = view.ViewModel.AS<CheckInInfoViewModel>();
        // A room with no bill number passes an empty string rather than null.
        viewModel.BillNo = SelectedRoomStatus?.bn ?? "";
        viewModel.DefaultRoom = SelectedRoomStatus?.rn;
        // The dialog is modal and owned by the board's parent window.
        view.ShowDialog((Window)View.ParentView);
    }

    // 当菜单中查看预订单信息时
    [ObservableProperty]
    private Visibility _menuViewPlanBillInfoVisibility;
    [RelayCommand]
    private async Task MenuViewPlanBillInfo()
    {
        // 判断用户权限
        if (!await HasPower(SysFunctionsConsts.客单查看, true)) return;

        if (SelectedRoomStatus is null) return;

        var dto = new BillRoomDto() { RoomName = SelectedRoomStatus.rn, IsPlanOrder = SelectedRoomStatus.IsPlan };
        // Asks the server for the latest bill record of this room, passing the plan flag. The
        // dialog needs a bill number, and the room status row holds none for a plan.
        var result = await _httpClient.PostJsonAsync<BillRoomDto, BillRooms>(
            "/Api/BillRooms/GetLastBillRooms", dto);
        // On a failed call, the server's error list is shown and no dialog opens.
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            return;
        }

        string billNo = result.Data?.BillNo ?? "";
        // A success with no data, or an empty bill number, is still treated as an error.
        if (billNo.IsNullOrEmpty())
        {
            await View.ShowError(L.Text["预订单号不存在"], "Error");
            return;
        }

        var view = Ioc.Default.GetRequiredService<CheckInInfoView>();
        var viewModel = view.ViewModel.AS<CheckInInfoViewModel>();
        viewModel.BillNo = billNo;
        viewModel.DefaultRoom = SelectedRoomStatus?.rn;
        view.ShowDialog((Window)View.ParentView);
    }

    // 当菜单中更改入住时间时
    [ObservableProperty]
    private bool _menuChangeTimeIsEnabled;
    [ObservableProperty]
    private Visibility _menuChangeTimeVisibility;
    [RelayCommand]
    private async Task MenuChangeTime()
    {
        // 判断用户权限
        if (!await HasPower(SysFunctionsConsts.更改有效期, true)) return;

        if (SelectedRoomStatus is null) return;

        var view = Ioc.Default.GetRequiredService<CheckInInfoView>();
        var viewModel = view.ViewModel.AS<CheckInInfoViewModel>();
        viewModel.BillNo = SelectedRoomStatus?.bn ?? "";
        viewModel.DefaultRoom = SelectedRoomStatus?.rn;
        // Same dialog as the view-bill command, but set to the time-change operation, so it opens
        // for editing the stay period.
        viewModel.BillOperate = BillOperate.TimeChange;
        view.ShowDialog((Window)View.ParentView);
    }
}
