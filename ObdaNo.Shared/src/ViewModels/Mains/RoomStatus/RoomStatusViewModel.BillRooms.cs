/*
 * Drives the bill panel and the status and guest-type filter toggles of the room-status screen.
 * RefreshBillRooms fetches the rooms on the selected room's bill and keeps only the row for that
 * room in BillRooms. ViewBillInfo, reached through the double-click command, checks function and
 * building permissions, opens the check-in dialog for that row, then refreshes the panel. The
 * status commands clear all six guest-type flags, while each guest-type command forces
 * OccupyIsChecked on; every filter command ends by reloading through GetRoomStatusData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.BillInfos;
using ObdaNo.Shared.Views.BillInfos;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.Mains.RoomStatus;

public partial class RoomStatusViewModel : UserControlViewModelBase
{
    public async Task RefreshBillRooms()
    {
        try
        {
            // Cleared before any check so a null selection, blank bill number or failed request
            // never leaves the previous room's bill on screen.
            BillRooms.ClearAll();
            if (SelectedRoomStatus != null && SelectedRoomStatus.BillNo.IsNotNullOrWhiteSpace())
            {
                // Only the selected room's bill row is kept from the bill's rooms; if no
                // row matches the room name, the list stays empty rather than showing stale rows.
                var result = await _httpClient.PostAsync<List<BillRoomDto>>("/Api/BillRooms/GetBillRooms/" + SelectedRoomStatus.BillNo);
                // A failed request shows its errors and returns, leaving BillRooms empty because
                // it was cleared first.
                if (result.Succeeded != true)
                {
                    await View.ShowError(result.Errors);
                    return;
                }

                // If Data is null or no row matches, r is null and nothing is added; if several
                // rows share the room name, only the first is used.
                var r = result.Data?.FirstOrDefault(r => r.RoomName == SelectedRoomStatus?.RoomName);
                if (r != null)
                {
                    // The remaining count is worked out here and replaces whatever the server
                    // sent: MakeCardCount 3 and ReturnCardCount 1 give RemainCardCount 2.
                    r.RemainCardCount = r.MakeCardCount - r.ReturnCardCount;
                    BillRooms.Add(r);
                }
            }
        }
        catch (Exception e)
        {
            // Exceptions from the request or the view are shown as message text and not rethrown,
            // so BillRooms stays empty after a fault.
            await View.ShowError(e.Message);
        }
    }
    

    #region 查看单据

    [RelayCommand]
    private async Task ViewBillInfo()
    {
        // The guards run in order: a selected row, then the function permission with its error
        // shown, then the building permission. Any failure returns before the dialog opens.
        if (SelectedBillRoom == null) return;
        if (!await HasPower(SysFunctionsConsts.客单查看, true)) return;
        if (!await HasBuildingPower(SelectedBillRoom.BuildingCode)) return;

        // BillNo and DefaultRoom are set on the dialog's view model before ShowDialog, so the
        // dialog opens on this bill with this room as its default.
        CheckInInfoView view = Ioc.Default.GetRequiredService<CheckInInfoView>();
        CheckInInfoViewModel viewModel = view.ViewModel.AS<CheckInInfoViewModel>();
        viewModel.BillNo = SelectedBillRoom.BillNo;
        viewModel.DefaultRoom = SelectedBillRoom.RoomName;
        view.ShowDialog((System.Windows.Window)View.ParentView);

        // ShowDialog is modal, so this refresh runs only after the dialog closes and picks up
        // changes made in it.
        await RefreshBillRooms();
    }

    [RelayCommand]
    public async Task BillRooms_OnMouseDoubleClick()
    {
        try
        {
            await ViewBillInfo();
        }
        catch (Exception ex)
        {
            // Unlike RefreshBillRooms, this shows the full exception text, stack trace included,
            // for any fault escaping ViewBillInfo.
            await View.ShowError(ex.ToString());
        }
    }

    #endregion
    
    #region 空脏

    /// <summary>
    /// Each status has a generated IsChecked and Count property pair; none of the commands in this
    /// part assigns the counts.
    /// </summary>
    [ObservableProperty]
    private bool _vacantCleanIsChecked;
    [ObservableProperty]
    private int _vacantCleanCount;
    /// <summary>
    /// 空净
    /// </summary>
    [RelayCommand]
    public async Task VacantClean()
    {
        // Resetting every guest-type flag stops an earlier guest-type choice from narrowing the
        // new status. No status flag is changed here, so VacantCleanIsChecked keeps its current
        // value when GetRoomStatusData runs.
        IndividualGuestRoomIsChecked = false;
        GroupGuestRoomIsChecked = false;
        HourRoomIsChecked = false;
        MidnightRoomIsChecked = false;
        OutTodayRoomIsChecked = false;
        OutTomorrowRoomIsChecked = false;

        await GetRoomStatusData();
    }

    [ObservableProperty]
    private bool _vacantDirtyIsChecked;
    [ObservableProperty]
    private int _vacantDirtyCount;
    /// <summary>
    /// 空脏
    /// </summary>
    [RelayCommand]
    public async Task VacantDirty()
    {
        // Same reset as VacantClean; only GetRoomStatusData tells the statuses apart, through the
        // status flags.
        IndividualGuestRoomIsChecked = false;
        GroupGuestRoomIsChecked = false;
        HourRoomIsChecked = false;
        MidnightRoomIsChecked = false;
        OutTodayRoomIsChecked = false;
        OutTomorrowRoomIsChecked = false;

        await GetRoomStatusData();
    }

    #endregion

    #region 住客

    [ObservableProperty]
    private bool _occupyIsChecked;
    [ObservableProperty]
    private int _occupyCount;
    /// <summary>
    /// 住客
    /// </summary>
    [RelayCommand]
    public async Task Occupy()
    {
        // Occupy clears the guest-type flags too, so choosing it directly shows all occupied rooms
        // with no guest-type filter.
        IndividualGuestRoomIsChecked = false;
        GroupGuestRoomIsChecked = false;
        HourRoomIsChecked = false;
        MidnightRoomIsChecked = false;
        OutTodayRoomIsChecked = false;
        OutTomorrowRoomIsChecked = false;

        await GetRoomStatusData();
    }

    #endregion

    #region 维护

    [ObservableProperty]
    private bool _maintainingIsChecked;
    [ObservableProperty]
    private int _maintainingCount;
    /// <summary>
    /// 维护
    /// </summary>
    [RelayCommand]
    public async Task Maintaining()
    {
        // Same reset before reloading for the maintaining status.
        IndividualGuestRoomIsChecked = false;
        GroupGuestRoomIsChecked = false;
        HourRoomIsChecked = false;
        MidnightRoomIsChecked = false;
        OutTodayRoomIsChecked = false;
        OutTomorrowRoomIsChecked = false;

        await GetRoomStatusData();
    }

    #endregion

    #region 全部

    [ObservableProperty]
    private bool _allStatusIsChecked = true;
    [ObservableProperty]
    private int _allStatusCount;
    /// <summary>
    /// 全部
    /// </summary>
    [RelayCommand]
    public async Task AllStatus()
    {
        // Like the other status commands, this leaves the other status flags as they are and only
        // clears the guest-type flags.
        IndividualGuestRoomIsChecked = false;
        GroupGuestRoomIsChecked = false;
        HourRoomIsChecked = false;
        MidnightRoomIsChecked = false;
        OutTodayRoomIsChecked = false;
        OutTomorrowRoomIsChecked = false;

        await GetRoomStatusData();
    }

    #endregion

    #region 个人房

    [ObservableProperty]
    private bool _individualGuestRoomIsChecked;
    /// <summary>
    /// 个人房
    /// </summary>
    [RelayCommand]
    public async Task IndividualGuestRoom()
    {
        // Choosing a guest type always turns Occupy on. Other guest types are cleared only when
        // this flag is set. Example: with HourRoom set, setting Individual clears HourRoom;
        // clearing Individual afterwards leaves every guest-type flag false while Occupy stays
        // true.
        OccupyIsChecked = true;

        if (IndividualGuestRoomIsChecked)
        {
            GroupGuestRoomIsChecked = false;
            HourRoomIsChecked = false;
            MidnightRoomIsChecked = false;
            OutTodayRoomIsChecked = false;
            OutTomorrowRoomIsChecked = false;
        }

        await GetRoomStatusData();
    }

    #endregion

    #region 团体房

    [ObservableProperty]
    private bool _groupGuestRoomIsChecked;
    /// <summary>
    /// 团体房
    /// </summary>
    [RelayCommand]
    public async Task GroupGuestRoom()
    {
        // Same pattern as IndividualGuestRoom, so at most one guest-type flag is true after any
        // guest-type command.
        OccupyIsChecked = true;

        if (GroupGuestRoomIsChecked)
        {
            IndividualGuestRoomIsChecked = false;
            HourRoomIsChecked = false;
            MidnightRoomIsChecked = false;
            OutTodayRoomIsChecked = false;
            OutTomorrowRoomIsChecked = false;
        }

        await GetRoomStatusData();
    }

    #endregion

    #region 钟点房

    [ObservableProperty]
    private bool _hourRoomIsChecked;
    /// <summary>
    /// 钟点房
    /// </summary>
    [RelayCommand]
    public async Task HourRoom()
    {
        // Same pattern; OccupyIsChecked is forced on even when the hour-room flag was just
        // cleared.
        OccupyIsChecked = true;

        if (HourRoomIsChecked)
        {
            IndividualGuestRoomIsChecked = false;
            GroupGuestRoomIsChecked = false;
            MidnightRoomIsChecked = false;
            OutTodayRoomIsChecked = false;
            OutTomorrowRoomIsChecked = false;
        }

        await GetRoomStatusData();
    }

    #endregion

    #region 午夜房

    [ObservableProperty]
    private bool _midnightRoomIsChecked;
    /// <summary>
    /// 午夜房
    /// </summary>
    [RelayCommand]
    public async Task MidnightRoom()
    {
        // Same pattern as the other guest-type commands, applied to the midnight flag.
        OccupyIsChecked = true;

        if (MidnightRoomIsChecked)
        {
            IndividualGuestRoomIsChecked = false;
            GroupGuestRoomIsChecked = false;
            HourRoomIsChecked = false;
            OutTodayRoomIsChecked = false;
            OutTomorrowRoomIsChecked = false;
        }

        await GetRoomStatusData();
    }

    #endregion

    #region 当日离店

    [ObservableProperty]
    private bool _outTodayRoomIsChecked;
    /// <summary>
    /// 当日离店
    /// </summary>
    [RelayCommand]
    public async Task OutTodayRoom()
    {
        // Same pattern; the two departure flags also exclude each other and the room-type flags.
        OccupyIsChecked = true;

        if (OutTodayRoomIsChecked)
        {
            IndividualGuestRoomIsChecked = false;
            GroupGuestRoomIsChecked = false;
            HourRoomIsChecked = false;
            MidnightRoomIsChecked = false;
            OutTomorrowRoomIsChecked = false;
        }

        await GetRoomStatusData();
    }

    #endregion

    #region 次日离店

    [ObservableProperty]
    private bool _outTomorrowRoomIsChecked;
    /// <summary>
    /// 次日离店
    /// </summary>
    [RelayCommand]
    public async Task OutTomorrowRoom()
    {
        // Same pattern as OutTodayRoom, with the today flag among those cleared.
        OccupyIsChecked = true;

        if (OutTomorrowRoomIsChecked)
        {
            IndividualGuestRoomIsChecked = false;
            GroupGuestRoomIsChecked = false;
            HourRoomIsChecked = false;
            MidnightRoomIsChecked = false;
            OutTodayRoomIsChecked = false;
        }

        await GetRoomStatusData();
    }

    #endregion

    /// <summary>
    /// 判断权限
    /// </summary>
    private async Task<bool> HasPower(int funcId, bool showError = false)
    {
        // The Succeeded flag of the permission result alone decides the answer.
        var post = await _sysPowerServices.GetPower(funcId, "");
        if (post.Succeeded)
            return true;
        // Errors are shown only when the caller asks, as ViewBillInfo does; otherwise the check
        // fails silently with false.
        if (showError)
            await View.ShowError(post.Errors);
        return false;
    }
}
