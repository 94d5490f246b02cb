/*
 * Context-menu commands for the room status grid, all acting on the room in SelectedRoomStatus.
 * Each command first checks an operator permission through HasPower, usually requires a selected
 * room, and then either opens a check-in dialog or calls the server through _httpClient. The
 * dialog-based commands resolve a fresh view from the container and copy in the room's bill
 * number, room name and a BillOperate value that tells the dialog which operation to run. Each
 * menu item has a pair of generated observable properties, an enable flag and a Visibility, for
 * the view to bind to. RelayCommand generates a bindable command from each private method.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.BillInfos;
using ObdaNo.Shared.Views.BillInfos;
using Furion.Localization;
using Furion.UnifyResult;
using MaterialDesignThemes.Wpf;
using System.Net.Http;
using System.Net.Http.Json;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.Mains.RoomStatus;

/// <summary>
/// Represents the RoomStatusViewModel class, which serves as the ViewModel for managing room status, providing
/// commands and properties for room operations such as check-in, check-out, and modification.
/// </summary>
public partial class RoomStatusViewModel : UserControlViewModelBase
{
    #region Menu

    /// <summary>
    /// The generator raises change notification for this property, so a bound menu item picks up
    /// enable changes without extra code.
    /// </summary>
    [ObservableProperty]
    public partial bool MenuReIssueCardIsEnabled { get; set; }
    [ObservableProperty]
    public partial System.Windows.Visibility MenuReIssueCardVisibility { get; set; }
    /// <summary>
    /// Exposed to the view as the generated MenuReIssueCardCommand; the awaited permission check
    /// runs before any selection check.
    /// </summary>
    [RelayCommand]
    private async Task MenuReIssueCard()
    {
        // Returns with no effect when the permission check fails, so a missing room selection is
        // only looked at for permitted operators.
        if (!await HasPower((int)ConstValue.PowerEnum.补卡, true))
            return;

        if (SelectedRoomStatus == null)
            return;
        // A new view is resolved on every call, and GetRequiredService throws if the view is not
        // registered, so no dialog state carries over between uses.
        CheckInInfoView checkInView = Ioc.Default.GetRequiredService<CheckInInfoView>();
        CheckInInfoViewModel checkInViewModel = checkInView.ViewModel.AS<CheckInInfoViewModel>();
        // A selection without a bill number gives an empty string, so BillNo is never null.
        checkInViewModel.BillNo = SelectedRoomStatus?.bn ?? "";
        checkInViewModel.DefaultRoom = SelectedRoomStatus?.rn;
        // This value is the only setting that differs between reissue, duplicate card, change
        // room, add room and check-out; the bill number and room setup is the same in each.
        checkInViewModel.BillOperate = Domain.Shared.BillOperate.补卡;
        checkInView.ShowDialog(base.View.ParentView, false);
    }

    [RelayCommand]
    private async Task MenuIssueDuplicateCard()
    {
        // Checks the same 补卡 permission as card reissue, even though the dialog operation set
        // below is 补领副卡.
        if (!await HasPower((int)ConstValue.PowerEnum.补卡, true))
            return;

        if (SelectedRoomStatus == null)
            return;
        CheckInInfoView checkInView = Ioc.Default.GetRequiredService<CheckInInfoView>();
        CheckInInfoViewModel checkInViewModel = checkInView.ViewModel.AS<CheckInInfoViewModel>();
        checkInViewModel.BillNo = SelectedRoomStatus?.bn ?? "";
        checkInViewModel.DefaultRoom = SelectedRoomStatus?.rn;
        checkInViewModel.BillOperate = Domain.Shared.BillOperate.补领副卡;
        checkInView.ShowDialog(base.View.ParentView, false);
    }

    [ObservableProperty]
    public partial bool MenuChangeRoomIsEnabled { get; set; }
    [ObservableProperty]
    public partial System.Windows.Visibility MenuChangeRoomVisibility { get; set; }
    [RelayCommand]
    private async Task MenuChangeRoom()
    {
        // Requires the 更换房间 permission before the change-room dialog can open.
        if (!await HasPower((int)ConstValue.PowerEnum.更换房间, true))
            return;

        if (SelectedRoomStatus == null)
            return;
        CheckInInfoView checkInView = Ioc.Default.GetRequiredService<CheckInInfoView>();
        CheckInInfoViewModel checkInViewModel = checkInView.ViewModel.AS<CheckInInfoViewModel>();
        checkInViewModel.BillNo = SelectedRoomStatus?.bn ?? "";
        checkInViewModel.DefaultRoom = SelectedRoomStatus?.rn;
        checkInViewModel.BillOperate = Domain.Shared.BillOperate.更换房间;
        checkInView.ShowDialog(base.View.ParentView, false);
    }

    [ObservableProperty]
    public partial bool MenuAddRoomIsEnabled { get; set; }
    [ObservableProperty]
    public partial System.Windows.Visibility MenuAddRoomVisibility { get; set; }
    [RelayCommand]
    private async Task MenuAddRoom()
    {
        // The add-room item checks the 续住 permission and opens the dialog with the 续住 operation.
        if (!await HasPower((int)ConstValue.PowerEnum.续住, true))
            return;

        if (SelectedRoomStatus == null)
            return;
        CheckInInfoView checkInView = Ioc.Default.GetRequiredService<CheckInInfoView>();
        CheckInInfoViewModel checkInViewModel = checkInView.ViewModel.AS<CheckInInfoViewModel>();
        checkInViewModel.BillNo = SelectedRoomStatus?.bn ?? "";
        checkInViewModel.DefaultRoom = SelectedRoomStatus?.rn;
        checkInViewModel.BillOperate = Domain.Shared.BillOperate.续住;
        checkInView.ShowDialog(base.View.ParentView, false);
    }

    [ObservableProperty]
    public partial bool MenuCheckOutIsEnabled { get; set; }
    [ObservableProperty]
    public partial System.Windows.Visibility MenuCheckOutVisibility { get; set; }
    [RelayCommand]
    private async Task MenuCheckOut()
    {
        if (!await HasPower((int)ConstValue.PowerEnum.退房, true))
            return;

        if (SelectedRoomStatus == null)
            return;

        // 检查是否是异常房状态
        if (IsBadRoomStatus(SelectedRoomStatus))
        {
            // A room in a bad state is handed to ProcessBadRoomStatus, and the check-out dialog is
            // not opened.
            await ProcessBadRoomStatus(SelectedRoomStatus);
            return;
        }

        CheckInInfoView checkInView = Ioc.Default.GetRequiredService<CheckInInfoView>();
        CheckInInfoViewModel checkInViewModel = checkInView.ViewModel.AS<CheckInInfoViewModel>();
        checkInViewModel.BillNo = SelectedRoomStatus?.bn ?? "";
        checkInViewModel.DefaultRoom = SelectedRoomStatus?.rn;
        checkInViewModel.BillOperate = Domain.Shared.BillOperate.退房;
        checkInView.ShowDialog(base.View.ParentView, false);
    }

    [ObservableProperty]
    public partial bool MenuCheckOutNoCardIsEnabled { get; set; }
    [ObservableProperty]
    public partial System.Windows.Visibility MenuCheckOutNoCardVisibility { get; set; }
    [RelayCommand]
    private async Task MenuCheckOutNoCard()
    {
        // No-card check-out has its own permission, separate from the one for ordinary check-out.
        if (!await HasPower((int)ConstValue.PowerEnum.无卡退房, true))
            return;

        if (SelectedRoomStatus == null)
            return;

        // The confirmation comes after the permission and selection checks but before any server
        // call; any answer other than Yes cancels.
        if (await base.View.ShowConfirm(L.Text["确定要无卡退房吗?"], "Question") != System.Windows.Forms.DialogResult.Yes)
            return;

        // 检查是否是异常房状态
        if (IsBadRoomStatus(SelectedRoomStatus))
        {
            // Bad room states are handled before the bill rooms are queried, so no request is sent
            // for them.
            await ProcessBadRoomStatus(SelectedRoomStatus);
            return;
        }

        if (SelectedRoomStatus == null)
            return;

        // Loads every room on the selected room's bill, with the bill number placed in the URL
        // path.
        ResultDto<List<BillRoomDto>> ro = await _httpClient.PostAsync<List<BillRoomDto>>($"/Api/BillRooms/GetBillRooms/{SelectedRoomStatus.bn}");
        if (!ro.Succeeded)
        {
            await base.View.ShowError(ro.Errors, "Error");
            return;
        }

        // A bill with no rooms is treated the same way as a bad room status.
        if (ro.Data.IsNull() || ro.Data.Count == 0)
        {
            await ProcessBadRoomStatus(SelectedRoomStatus);
            return;
        }

        // A bill can hold several rooms, so the entry whose RoomName equals the selected room name
        // is the one checked out. For example, if bill rooms 101 and 102 come back and room 102 is
        // selected, only 102 is posted.
        BillRoomDto? billRoom = ro.Data?.FirstOrDefault(r => r.RoomName == SelectedRoomStatus?.rn);
        if (billRoom == null)
        {
            await base.View.ShowError(L.Text["当前房间不可进行无卡退房"], "Error");
            return;
        }

        // Only a failure is shown here; on success this method displays nothing.
        ResultDto<bool> result = await _httpClient.PostJsonAsync<BillRoomDto, bool>("/Api/MakeCardRecord/CheckOutBillRoomWithOutCard", billRoom);
        if (!result.Succeeded)
        {
            await base.View.ShowError(result.Errors, "Error");
        }
    }

    [ObservableProperty]
    public partial bool MenuCheckInIsEnabled { get; set; }
    [ObservableProperty]
    public partial System.Windows.Visibility MenuCheckInVisibility { get; set; }
    /// <summary>
    /// Unlike the other commands this one is public, and it does not require a selection: with no
    /// room selected it opens an empty check-in dialog.
    /// </summary>
    [RelayCommand]
    public async Task MenuCheckIn()
    {
        if (!await HasPower((int)ConstValue.PowerEnum.入住, true))
            return;

        CheckInView checkInView = Ioc.Default.GetRequiredService<CheckInView>();
        if (SelectedRoomStatus != null)
        {
            // The building permission is only checked when a room is selected, because the
            // building code comes from that room.
            if (!await HasBuildingPower(SelectedRoomStatus!.bc))//判断楼栋权限
                return;

            CheckInViewModel checkInViewModel = checkInView.ViewModel.AS<CheckInViewModel>();
            bool addRoom = true;
            // Reserved rooms need special handling. If a reserved room has IsPlan set, addRoom
            // becomes false and the dialog opens with no room row. A reserved room without IsPlan
            // gets the reservation checkbox ticked and is still added. Rooms in any other status
            // are always added.
            if (SelectedRoomStatus.sc is
                (byte)ConstValue.RoomSatusEnum.预约保留
                or (byte)ConstValue.RoomSatusEnum.预约当天
                or (byte)ConstValue.RoomSatusEnum.预约超时)
            {
                if (SelectedRoomStatus.IsPlan)
                {
                    addRoom = false;
                }
                else
                {
                    checkInViewModel.IsPlanOrderIsChecked = true;
                }
            }
            if (addRoom)
            {
                // The system configuration supplies the default number of cards per room and
                // whether areas are in use.
                SystemConfig sc = await _systemConfigService.GetConfigAsync();
                // The new row copies the room's location codes, lock number, type, price and
                // remark. Area1 takes the room's a4 value only when System_UseArea is true; if the
                // flag is false or null, Area1 is null.
                checkInViewModel.BillRooms.Add(new BillRoomDto
                {
                    BuildingCode = SelectedRoomStatus.bc,
                    LayerCode = SelectedRoomStatus.lc,
                    RoomCode = SelectedRoomStatus.rc,
                    SubRoomCode = SelectedRoomStatus.sr,
                    RoomName = SelectedRoomStatus.rn,
                    LockNo = SelectedRoomStatus.ln,
                    RoomTypeId = SelectedRoomStatus.ri,
                    Price = (decimal?)SelectedRoomStatus.p,
                    MakeCardCount = sc.System_DefaultGuestCardCountOneRoom.Value,
                    Area1 = sc.System_UseArea == true ? SelectedRoomStatus.a4 : null,
                    Area2 = null,
                    ExtRooms = null,
                    Remark = SelectedRoomStatus.r
                });
                // Called after the row is added, so the check-in view model refreshes from the
                // updated BillRooms collection.
                checkInViewModel.RefreshBillRooms();
            }
        }
        // Reached whenever the permission checks pass, whether or not a room was added.
        checkInView.ShowDialog(base.View.ParentView, false);
    }

    [ObservableProperty]
    public partial bool MenuCheckInRecordIsEnabled { get; set; }
    [ObservableProperty]
    public partial System.Windows.Visibility MenuCheckInRecordVisibility { get; set; }
    [RelayCommand]
    private async Task MenuCheckInRecord()
    {
        if (!await HasPower((int)ConstValue.PowerEnum.入住记录, true))
            return;

        if (SelectedRoomStatus == null)
            return;

        // The last check-in is looked up by room name alone.
        BillRoomDto query = new()
        {
            RoomName = SelectedRoomStatus.rn
        };
        ResultDto<BillRooms?> result = await _httpClient.PostJsonAsync<BillRoomDto, BillRooms>("/Api/BillRooms/GetLastBillRooms", query);
        if (!result.Succeeded)
        {
            await base.View.ShowError(result.Errors, "Error");
            return;
        }
        // If the data or its bill number is missing, billNo is empty, and the operator gets a
        // snackbar message instead of a dialog.
        string billNo = result.Data?.BillNo ?? "";
        if (billNo.IsNullOrEmpty())
        {
            _snackbarMessageQueue.Enqueue(L.Text["未找到入住信息"], true);
            return;
        }
        CheckInInfoView checkInInfoView = Ioc.Default.GetRequiredService<CheckInInfoView>();
        CheckInInfoViewModel checkInInfoViewModel = checkInInfoView.ViewModel.AS<CheckInInfoViewModel>();
        // BillOperate is left at its default here, unlike the menu commands above that set it.
        checkInInfoViewModel.BillNo = billNo;
        checkInInfoViewModel.DefaultRoom = SelectedRoomStatus?.rn;
        checkInInfoView.ShowDialog(base.View.ParentView, false);
    }

    [ObservableProperty]
    public partial bool MenuChangeToMaintainingIsEnabled { get; set; }
    [ObservableProperty]
    public partial System.Windows.Visibility MenuChangeToMaintainingVisibility { get; set; }
    [RelayCommand]
    private async Task MenuChangeToMaintaining()
    {
        if (!await HasPower((int)ConstValue.PowerEnum.将房间变为维修状态, true))
            return;

        if (SelectedRoomStatus == null)
            return;

        // An occupied room is rejected before any request is sent.
        if (SelectedRoomStatus.sc == (byte)ConstValue.RoomSatusEnum.入住)
        {
            await base.View.ShowError(L.Text["当前房间处入住状态,不能修改房态"], "Error");
            return;
        }
        // The room name is placed in the URL path; a failure is shown, and on success nothing is
        // displayed.
        ResultDto<bool> result = await _httpClient.PostAsync<bool>($"/Api/RoomInfo/ChangeToMaintaining/{SelectedRoomStatus.rn}");
        if (!result.Succeeded)
        {
            await base.View.ShowError(result.Errors, "Error");
        }
    }

    [ObservableProperty]
    public partial bool MenuChangeToVacantDirtyIsEnabled { get; set; }

    #endregion
}
