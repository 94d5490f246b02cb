/*
 * Shows one bill, its rooms and its card records, all fetched over HTTP, and launches the dialogs
 * that add rooms, change rooms, reissue or copy cards, extend stays and check guests out. Loaded
 * runs first: it checks BillNo and the base permission, fills the lookup lists, records one
 * permission flag per operation, calls LoadData, and then runs the operation named by BillOperate
 * if that operation's flag allows it. Each operation resolves a dialog view from Ioc, passes state
 * into its view model, shows it modally over this window, and calls LoadData afterwards to
 * refresh. The shared state is BillNo, which keys every request, SelectedBillRoom, and the
 * operation flags. LoadData can force all of those flags to false. Selecting a card record loads
 * its detail rows, and a version counter makes sure only the latest selection's response is
 * applied.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Domain.Shared;
using Domain.Shared;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.Common;
using ObdaNo.Shared.ViewModels.ConsumeService.ConsumeOrderDetails;
using ObdaNo.Shared.ViewModels.Mains.ExpressCheckIns;
using ObdaNo.Shared.Views.BillInfos;
using Furion.Localization;
using Furion.UnifyResult;
using Infrastructure.Shared.Models;
using System.Collections.ObjectModel;
using System.Linq;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Shared.Views.Common;
using ObdaNo.Shared.Views.ConsumeService.ConsumeOrderDetails;
using ObdaNo.Shared.Views.Mains.ExpressCheckIns;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using ObdaNo.Domain.Model.Dtos.ConsumeServices;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using Z.ExtensionMethods.VB;
using DialogResult = System.Windows.Forms.DialogResult;

namespace ObdaNo.Shared.ViewModels.BillInfos;

public partial class CheckInInfoViewModel : ViewModelBase
{
    /// <summary>
    /// Every server read and write goes through this client using relative API paths. Each reply is
    /// a ResultDto, and its Succeeded flag decides whether Errors are shown or Data is used.
    /// </summary>
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Used only by HasPower to ask the server whether the current user may perform a function.
    /// </summary>
    private readonly SysPowerServices _sysPowerServices;
    /// <summary>
    /// Its Items are copied into CalcPriceTypes during Loaded.
    /// </summary>
    private readonly CalcPriceType _calcPriceType;
    /// <summary>
    /// Its Items are copied into BillStatus during Loaded. This must happen before LoadData, which
    /// matches SelectedBillStatus against that list.
    /// </summary>
    private readonly BillRoomStatus _billRoomStatus;
    /// <summary>
    /// EnableConsume on this object gates the count-consumption features. Only an explicit true
    /// enables them, so null counts as off.
    /// </summary>
    private readonly ObdaNo.Domain.Shared.ClientVar _clientVar;

    /// <summary>
    /// All collections start empty, so bindings, ClearAll and AddRange never meet null. All
    /// operation flags start true and stay that way until Loaded replaces them with permission
    /// results. The empty-list placeholders start collapsed.
    /// </summary>
    public CheckInInfoViewModel(HttpClient httpClient
        , SysPowerServices sysPowerServices
        , CalcPriceType calcPriceType
        , BillRoomStatus billRoomStatus
        , ObdaNo.Domain.Shared.ClientVar clientVar)
    {
        _httpClient = httpClient;
        _sysPowerServices = sysPowerServices;
        _calcPriceType = calcPriceType;
        _billRoomStatus = billRoomStatus;
        _clientVar = clientVar;
        BillStatus = [];
        CustomerTypes = [];
        PaperTypes = [];
        AreaInfos = [];
        RoomTypes = [];
        CalcPriceTypes = [];
        BillRooms = [];
        BillRoomsVisibility = Visibility.Collapsed;
        BillRoomConfirmCheckInIsEnabled = true;
        ConsumeOrders = [];
        ConsumeOrdersVisibility = Visibility.Collapsed;
        ConsumeOrderDetails = [];
        ConsumeOrderDetailsVisibility = Visibility.Collapsed;
        CardConsumeTypes = [];
        AddRoomIsEnabled = true;
        ChangeRoomIsEnabled = true;
        ReIssueCardIsEnabled = true;
        IssueDuplicateCardIsEnabled = true;
        ChangeTimeIsEnabled = true;
        CheckOutIsEnabled = true;
    }

    /// <summary>
    /// Set by the caller before the window loads. Loaded runs the matching operation once, after
    /// the data is loaded, and only if that operation's enabled flag is still true.
    /// </summary>
    public BillOperate BillOperate { get; set; }

    /// <summary>
    /// Room name that LoadData prefers when it chooses SelectedBillRoom. When no room has this
    /// name, the first room is selected.
    /// </summary>
    public string? DefaultRoom { get; set; }

    /// <summary>
    /// Room list handed to the room selector in ChangeRoom. If it is null, it is filled from the
    /// selector after the first successful selection, so later selectors reuse it.
    /// </summary>
    public IEnumerable<RoomInfosDto>? DbRoomInfos { get; set; }

    /// <summary>
    /// Key appended to every bill, room and card-record request. Loaded closes the window when it
    /// is empty, and LoadData overwrites it with the server's value.
    /// </summary>
    [ObservableProperty]
    public partial string? BillNo { get; set; }

    [ObservableProperty]
    public partial ObservableCollection<SysType> BillStatus { get; set; }

    /// <summary>
    /// Matched by TypeCode against the bill's BillState. AddRoom and ReIssueCard compare its
    /// TypeCode with 3 to choose dialog options.
    /// </summary>
    [ObservableProperty]
    public partial SysType? SelectedBillStatus { get; set; }

    [ObservableProperty]
    public partial ObservableCollection<CustomerType> CustomerTypes { get; set; }

    [ObservableProperty]
    public partial CustomerType? SelectedCustomerType { get; set; }

    [ObservableProperty]
    public partial string? GuestName { get; set; }

    [ObservableProperty]
    public partial ObservableCollection<PaperType> PaperTypes { get; set; }

    [ObservableProperty]
    public partial PaperType? SelectedPaperType { get; set; }

    [ObservableProperty]
    public partial string? IDCode { get; set; }

    /// <summary>
    /// Set by LoadData, and true only when the bill's BillState equals 3.
    /// </summary>
    [ObservableProperty]
    public partial bool ConfirmCheckInIsEnabled { get; set; }

    /// <summary>
    ///     确认转入住
    /// </summary>
    [RelayCommand]
    public async Task ConfirmCheckIn()
    {
        // Anything other than a Yes answer leaves the bill untouched.
        if (await View.ShowConfirm(L.Text["确定要将所有房间转为入住状态吗?"]) != DialogResult.Yes)
        {
            return;
        }

        // Sends a snapshot of every room in BillRooms, not just the selected one, to the same
        // endpoint that BillRoomConfirmCheckIn uses.
        ResultDto<string> result = await _httpClient.PostJsonAsync<List<BillRoomDto>, string>("/Api/BillRooms/ConfirmCheckIn", BillRooms.ToList());
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors);
        }
        else
        {
            await View.ShowInfo(result.Message);
        }

        // The reload runs on failure as well as success, so the grid always reflects the server's
        // current state.
        await LoadData();
    }

    [ObservableProperty]
    public partial ObservableCollection<AreaInfo> AreaInfos { get; set; }

    [ObservableProperty]
    public partial ObservableCollection<RoomType> RoomTypes { get; set; }

    [ObservableProperty]
    public partial ObservableCollection<SysType> CalcPriceTypes { get; set; }

    [ObservableProperty]
    public partial ObservableCollection<BillRoomDto> BillRooms { get; set; }

    [ObservableProperty]
    public partial BillRoomDto? SelectedBillRoom { get; set; }

    /// <summary>
    /// Collapsed when rooms exist and Visible when the list is empty. LoadData recomputes it after
    /// each reload.
    /// </summary>
    [ObservableProperty]
    public partial Visibility BillRoomsVisibility { get; set; }

    /// <summary>
    /// Sum of MakeCardCount over BillRooms, with null counted as 0.
    /// </summary>
    [ObservableProperty]
    public partial int TotalMakeCardCount { get; set; }

    [ObservableProperty]
    public partial int TotalReturnCardCount { get; set; }

    /// <summary>
    /// Make minus return. For example, 5 cards made and 2 returned gives 3 remaining.
    /// </summary>
    [ObservableProperty]
    public partial int TotalRemainCardCount { get; set; }

    [ObservableProperty]
    public partial bool BillRoomsContextMenuIsOpen { get; set; }

    /// <summary>
    /// The enabled state is recomputed only when the menu opens, so it matches the room selected at
    /// that moment. Closing the menu leaves the flag unchanged.
    /// </summary>
    partial void OnBillRoomsContextMenuIsOpenChanged(bool oldValue, bool newValue)
    {
        if (!BillRoomsContextMenuIsOpen)
        {
            return;
        }

        // With no room selected, the single-room confirm item is disabled.
        if (SelectedBillRoom == null)
        {
            BillRoomConfirmCheckInIsEnabled = false;
            return;
        }

        // Only a room whose Status is 3 may be confirmed from the menu.
        BillRoomConfirmCheckInIsEnabled = SelectedBillRoom.Status == 3;
    }

    [ObservableProperty]
    public partial bool BillRoomConfirmCheckInIsEnabled { get; set; }

    /// <summary>
    /// Single-room version of ConfirmCheckIn. It uses the same endpoint with a one-element list and
    /// then reloads everything.
    /// </summary>
    [RelayCommand]
    public async Task BillRoomConfirmCheckIn()
    {
        if (SelectedBillRoom == null)
        {
            return;
        }

        if (await View.ShowConfirm(L.Text["确定要将当前房间转为入住状态吗?"]) != DialogResult.Yes)
        {
            return;
        }

        // The collection expression builds a List<BillRoomDto> holding only the selected room.
        ResultDto<string> result = await _httpClient.PostJsonAsync<List<BillRoomDto>, string>("/Api/BillRooms/ConfirmCheckIn", [SelectedBillRoom]);
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors);
        }
        else
        {
            await View.ShowInfo(result.Message);
        }

        await LoadData();
    }

    [ObservableProperty]
    public partial ObservableCollection<MakeCardRecord> ConsumeOrders { get; set; }

    [ObservableProperty]
    public partial Visibility ConsumeOrdersVisibility { get; set; }

    [ObservableProperty]
    public partial MakeCardRecord? SelectedConsumeOrder { get; set; }

    /// <summary>
    /// Runs whenever the selection changes, including to null, which clears the detail rows. The
    /// catch matters because this handler is async void, so an exception escaping it would be
    /// raised on the UI synchronization context instead of reaching a caller.
    /// </summary>
    async partial void OnSelectedConsumeOrderChanged(MakeCardRecord? oldValue, MakeCardRecord? newValue)
    {
        try
        {
            await GetConsumeOrderDetail(newValue);
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message);
        }
    }

    [ObservableProperty]
    public partial ObservableCollection<CardConsumeOrders> ConsumeOrderDetails { get; set; }

    /// <summary>
    /// Incremented by every GetConsumeOrderDetail call, and a response is applied only if the
    /// counter has not moved. For example, selecting order A takes version 1, and selecting B
    /// before A's reply arrives takes version 2. A's reply then sees 2 ≠ 1 and is dropped, so B's
    /// rows are not mixed with A's.
    /// </summary>
    private int _detailLoadVersion;

    [ObservableProperty]
    public partial Visibility ConsumeOrderDetailsVisibility { get; set; }

    [ObservableProperty]
    public partial ObservableCollection<CardConsumeType> CardConsumeTypes { get; set; }

    #region 加载数据

    /// <summary>
    /// Clears the detail rows, sets ModifyIsEnabled from the record's dates, fetches the details by
    /// AutoCode, and adds them only if no newer call has started. It is called both from the
    /// selection handler and from Modify after editing.
    /// </summary>
    public async Task GetConsumeOrderDetail(MakeCardRecord? consumeOrder)
    {
        var version = ++_detailLoadVersion;
        try
        {
            // Cleared before the request, so old rows never stay visible while loading, after a
            // null selection, or after a failure.
            ConsumeOrderDetails.ClearAll();
            if (consumeOrder == null)
            {
                return;
            }

            // Any of the return, lost or disable dates marks the card as recovered. Modify repeats
            // this same test before it opens the editor.
            if (consumeOrder.ReturnCardDate != null || consumeOrder.LostOrderDate != null || consumeOrder.DisableDate != null)
            {
                ModifyIsEnabled = false;
            }
            else
            {
                ModifyIsEnabled = true;
            }

            ResultDto<List<CardConsumeOrders>> result = await _httpClient.PostAsync<List<CardConsumeOrders>>($"{"/Api/CardConsumeOrders/GetConsumeOrderDetailByOrderNo"}/{consumeOrder.AutoCode}");
            // A newer selection has started since this request was sent, so this reply is stale.
            // Its rows belong to the newer call.
            if (version != _detailLoadVersion)
            {
                return;
            }
            if (!result.Succeeded)
            {
                await View.ShowError(result.Errors);
                return;
            }

            // Data is assumed non-null whenever Succeeded is true.
            ConsumeOrderDetails.AddRange(result.Data!.ToArray());
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message);
        }
        finally
        {
            // The finally block runs on every path, including null input, stale replies and
            // exceptions. For example, a null order leaves the list empty, so the placeholder
            // becomes Visible.
            ConsumeOrderDetailsVisibility = ConsumeOrderDetails.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
        }
    }

    /// <summary>
    /// Each get returns a new lambda bound to this instance. A double-click runs Modify, and any
    /// exception is shown with its full ToString text rather than only the message.
    /// </summary>
    public MouseButtonEventHandler ConsumeOrders_OnMouseDoubleClick
    {
        get
        {
            return async (_, _) =>
            {
                try
                {
                    await Modify();
                }
                catch (Exception ex)
                {
                    await View.ShowError(ex.ToString());
                }
            };
        }
    }

    //记次修改
    [ObservableProperty]
    public partial bool ModifyIsEnabled { get; set; }

    /// <summary>
    /// Checks run in a fixed order: the consume feature is enabled, a record is selected, the card
    /// is not recovered, and the user has permission. After the editor dialog closes, only this
    /// record's details are reloaded, not the whole bill.
    /// </summary>
    [RelayCommand]
    public async Task Modify()
    {
        if (_clientVar.EnableConsume != true)
        {
            await View.ShowInfo(L.Text["发卡器未启用计次消费功能"]);
            return;
        }

        if (SelectedConsumeOrder == null)
        {
            await View.ShowInfo(L.Text["请选择要修改的记录"]);
            return;
        }

        if (SelectedConsumeOrder.ReturnCardDate != null || SelectedConsumeOrder.LostOrderDate != null || SelectedConsumeOrder.DisableDate != null)
        {
            await View.ShowInfo(L.Text["当前卡已回收"]);
            return;
        }

        if (!await HasPower(true, SysFunctionsConsts.计次消费卡管理))
        {
            return;
        }

        var editOrderTimesView = Ioc.Default.GetRequiredService<EditOrderTimesView>();
        // The editor receives the selected record object itself.
        var editOrderTimesViewModel = editOrderTimesView.ViewModel.AS<EditOrderTimesViewModel>();
        editOrderTimesViewModel.SelectedConsumeOrder = SelectedConsumeOrder;
        editOrderTimesView.ShowDialog((Window)View);
        // Awaited after the modal dialog returns, so the detail rows show whatever the editor
        // saved.
        await GetConsumeOrderDetail(SelectedConsumeOrder);
    }

    /// <summary>
    /// Asks the server for permission on funcID. When funcID is omitted, 53 is used. The result is
    /// the reply's Succeeded flag, and showError controls whether the denial message is displayed.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true, int? funcID = null)
    {
        ResultDto result = await _sysPowerServices.GetPower(funcID ?? 53);
        if (result.Succeeded)
        {
            return true;
        }

        if (showError)
        {
            await View.ShowError(result.Errors);
        }

        return false;
    }

    /// <summary>
    /// Runs once when the window loads. Its steps are ordered because LoadData matches selections
    /// against the lookup lists filled here, and the final switch reads flags that LoadData may
    /// have cleared.
    /// </summary>
    public override async Task Loaded(object? sender, RoutedEventArgs e)
    {
        // Without a bill number no request can be formed, so the window is closed immediately.
        if (BillNo.IsNullOrEmpty())
        {
            await View.ShowError(L.Text["未找到入住单信息"]);
            ((Window)View).Close();
            return;
        }

        // Failing the base permission replaces the content with the no-access page and skips all
        // loading.
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
            return;
        }

        // The lookups load one after another. The first failure stops Loaded, which leaves the
        // later lists empty and never calls LoadData.
        ResultDto<List<CustomerType>> customerTypeResult = await _httpClient.PostAsync<List<CustomerType>>("/Api/CustomerType/ReadAll");
        if (!customerTypeResult.Succeeded)
        {
            await View.ShowError(customerTypeResult.Errors);
            return;
        }

        CustomerTypes.ClearAll().AddRange(customerTypeResult.Data!.ToArray());

        ResultDto<List<PaperType>> paperTypeResult = await _httpClient.PostAsync<List<PaperType>>("/Api/PaperType/ReadAll");
        if (!paperTypeResult.Succeeded)
        {
            await View.ShowError(paperTypeResult.Errors);
            return;
        }

        PaperTypes.ClearAll().AddRange(paperTypeResult.Data!.ToArray());

        ResultDto<List<AreaInfo>> areaInfoResult = await _httpClient.PostAsync<List<AreaInfo>>("/Api/AreaInfo/ReadAll");
        if (!areaInfoResult.Succeeded)
        {
            await View.ShowError(areaInfoResult.Errors);
            return;
        }

        AreaInfos.ClearAll().AddRange(areaInfoResult.Data!.ToArray());

        ResultDto<List<RoomType>> roomTypeResult = await _httpClient.PostAsync<List<RoomType>>("/Api/RoomType/ReadAll");
        if (!roomTypeResult.Succeeded)
        {
            await View.ShowError(roomTypeResult.Errors);
            return;
        }

        RoomTypes.ClearAll().AddRange(roomTypeResult.Data!.ToArray());

        ResultDto<List<CardConsumeType>> cardConsumeTypeResult = await _httpClient.PostAsync<List<CardConsumeType>>("/Api/CardConsumeType/ReadAllEnable");
        if (!cardConsumeTypeResult.Succeeded)
        {
            await View.ShowError(cardConsumeTypeResult.Errors);
            return;
        }

        CardConsumeTypes.ClearAll().AddRange(cardConsumeTypeResult.Data!.ToArray());
        // These two lists come from injected services rather than the server, so they cannot fail.
        CalcPriceTypes.ClearAll().AddRange(_calcPriceType.Items.ToArray());
        BillStatus.ClearAll().AddRange(_billRoomStatus.Items.ToArray());

        // Each operation is checked separately with errors shown, so every denied operation shows
        // its own message.
        bool addRoomIsEnabled = await HasPower(true, SysFunctionsConsts.加房);
        AddRoomIsEnabled = addRoomIsEnabled;

        bool changeRoomIsEnabled = await HasPower(true, SysFunctionsConsts.更换客房);
        ChangeRoomIsEnabled = changeRoomIsEnabled;

        bool reIssueCardIsEnabled = await HasPower(true, SysFunctionsConsts.补卡);
        ReIssueCardIsEnabled = reIssueCardIsEnabled;
        // Copying a card reuses the reissue permission rather than asking the server again.
        IssueDuplicateCardIsEnabled = ReIssueCardIsEnabled;

        bool changeTimeIsEnabled = await HasPower(true, SysFunctionsConsts.更改有效期);
        ChangeTimeIsEnabled = changeTimeIsEnabled;

        bool checkOutIsEnabled = await HasPower(true, SysFunctionsConsts.退房_回收卡片);
        CheckOutIsEnabled = checkOutIsEnabled;

        // Data loads before the switch so the requested operation works on the current rooms and
        // selection. LoadData may also disable every operation when BillState is 2.
        await LoadData();

        // The requested operation runs only if its flag is true. Otherwise nothing happens and no
        // message is shown. NONE, RECOVERY_CARD and any other value do nothing.
        switch (BillOperate)
        {
            case BillOperate.ADD_ROOM when AddRoomIsEnabled:
                await AddRoom();
                break;
            case BillOperate.CHANGE_ROOM when ChangeRoomIsEnabled:
                await ChangeRoom();
                break;
            case BillOperate.REISSUE_CARD when ReIssueCardIsEnabled:
                await ReIssueCard();
                break;
            case BillOperate.ISSUE_DUPLICATE_CARD when IssueDuplicateCardIsEnabled:
                await IssueDuplicateCard();
                break;
            case BillOperate.CHANGE_TIME when ChangeTimeIsEnabled:
                await ChangeTime();
                break;
            case BillOperate.CHECK_OUT when CheckOutIsEnabled:
                await CheckOut();
                break;
            case BillOperate.NONE:
            case BillOperate.RECOVERY_CARD:
            default:
                break;
        }
    }

    /// <summary>
    /// Reloads the bill header, rooms and card records in that order. Any failed request stops the
    /// remaining steps, leaving those lists as they were. The using statement closes the loading
    /// indicator on every return path.
    /// </summary>
    [RelayCommand]
    public async Task LoadData()
    {
        using WinWpf.Shared.Controls.Loading? loading = View.ShowLoading("Loading");

        ResultDto<BillInfo> billInfoResult = await _httpClient.PostAsync<BillInfo>("/Api/BillInfo/ReadByBillNo/" + BillNo);
        if (!billInfoResult.Succeeded)
        {
            await View.ShowError(billInfoResult.Errors);
            return;
        }

        BillInfo? billInfo = billInfoResult.Data;
        if (billInfo.IsNull())
        {
            await View.ShowError(L.Text["未找到入住单信息"]);
            return;
        }

        BillNo = billInfo.BillNo;
        // FirstOrDefault leaves the selection null when no lookup item has a matching code.
        SelectedBillStatus = BillStatus.FirstOrDefault(s => s.TypeCode == billInfo.BillState);
        SelectedCustomerType = CustomerTypes.FirstOrDefault(c => c.TypeCode == billInfo.CheckInTypeCode);
        GuestName = billInfo.GuestName;
        SelectedPaperType = PaperTypes.FirstOrDefault(p => p.TypeCode == billInfo.IDType);
        IDCode = billInfo.IDCode;

        ConfirmCheckInIsEnabled = billInfo.BillState == 3;

        // A BillState of 2 disables all six operations. Nothing in LoadData sets them back to
        // true, so only a fresh Loaded can re-enable them.
        if (billInfo.BillState == 2)
        {
            AddRoomIsEnabled = false;
            ChangeRoomIsEnabled = false;
            ReIssueCardIsEnabled = false;
            IssueDuplicateCardIsEnabled = false;
            ChangeTimeIsEnabled = false;
            CheckOutIsEnabled = false;
        }

        ResultDto<List<BillRoomDto>> billRoomResult = await _httpClient.PostAsync<List<BillRoomDto>>("/Api/BillRooms/GetBillRooms/" + BillNo);
        if (!billRoomResult.Succeeded)
        {
            await View.ShowError(billRoomResult.Errors);
            return;
        }

        // ClearAll followed by AddRange replaces the contents in place, so bindings keep the same
        // collection instance.
        BillRooms.ClearAll().AddRange(billRoomResult.Data!.ToArray());
        BillRoomsVisibility = BillRooms.Count > 0 ? Visibility.Collapsed : Visibility.Visible;

        // For example, with DefaultRoom "8102" and rooms 8101 and 8102, room 8102 is selected.
        // With no match, 8101 is selected, and with no rooms the selection is null.
        SelectedBillRoom = BillRooms.FirstOrDefault(b => b.RoomName == DefaultRoom) ?? BillRooms.FirstOrDefault();
        // Null counts are treated as 0. Rooms with 2 made and 1 returned plus 3 made and null
        // returned give 5 made, 1 returned and 4 remaining.
        TotalMakeCardCount = BillRooms.Sum(b => b.MakeCardCount ?? 0);
        TotalReturnCardCount = BillRooms.Sum(b => b.ReturnCardCount ?? 0);
        TotalRemainCardCount = TotalMakeCardCount - TotalReturnCardCount;

        ResultDto<List<MakeCardRecord>> consumeOrderResult = await _httpClient.PostAsync<List<MakeCardRecord>>("/Api/MakeCardRecord/GetBillMakeCardRecord/" + BillNo);
        if (!consumeOrderResult.Succeeded)
        {
            await View.ShowError(consumeOrderResult.Errors);
            return;
        }

        ConsumeOrders.ClearAll().AddRange(consumeOrderResult.Data!.ToArray());
        ConsumeOrdersVisibility = ConsumeOrders.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
        // Setting this calls OnSelectedConsumeOrderChanged only when the value differs from the
        // current one, and that handler loads the first record's details.
        SelectedConsumeOrder = ConsumeOrders.FirstOrDefault();
    }

    #endregion

    #region 添加房间

    [ObservableProperty]
    public partial bool AddRoomIsEnabled { get; set; }

    /// <summary>
    /// CheckInViewModel.AddRoom prepares the new rooms before any dialog is shown. The dialog and
    /// the reload happen only if that call put at least one room into its BillRooms.
    /// </summary>
    [RelayCommand]
    public async Task AddRoom()
    {
        var checkInView = Ioc.Default.GetRequiredService<CheckInView>();
        var checkInViewModel = checkInView.ViewModel.AS<CheckInViewModel>();

        checkInViewModel.BillNo = BillNo;
        // A bill status code of 3 pre-checks the dialog's plan-order option.
        checkInViewModel.IsPlanOrderIsChecked = SelectedBillStatus?.TypeCode == 3;
        checkInViewModel.AddRoom(View);
        if (checkInViewModel.BillRooms.Count > 0)
        {
            checkInView.ShowDialog((Window)View);
            await LoadData();
        }
    }

    #endregion

    #region 换房

    [ObservableProperty]
    public partial bool ChangeRoomIsEnabled { get; set; }

    /// <summary>
    /// Permission is checked again here, independently of ChangeRoomIsEnabled. A selected room
    /// whose Status is 2 is rejected. The chosen room replaces the old one inside a copy of its
    /// record, and the issue-card dialog performs the change.
    /// </summary>
    [RelayCommand]
    public async Task ChangeRoom()
    {
        if (!await HasPower(true, SysFunctionsConsts.更换客房))
        {
            return;
        }

        BillRoomDto? oldBillRoom = SelectedBillRoom;
        if (oldBillRoom == null)
        {
            await View.ShowError(L.Text["请选择要更换房间的记录"]);
            return;
        }

        if (oldBillRoom.Status == 2)
        {
            await View.ShowError(L.Text["当前选择房间的状态不可用"]);
            return;
        }

        var roomsSelectorView = Ioc.Default.GetRequiredService<RoomsSelectorView>();
        RoomsSelectorViewModel roomsSelectorViewModel = roomsSelectorView.ViewModel.AS<RoomsSelectorViewModel>();
        if (DbRoomInfos != null)
        {
            roomsSelectorViewModel.DbRoomInfos = DbRoomInfos;
        }

        // The current room is excluded by name, and only one room may be picked.
        roomsSelectorViewModel.ExceptRooms = [new RoomInfosDto { rn = oldBillRoom.RoomName }];
        roomsSelectorViewModel.MaxSelect = 1;
        bool? result = roomsSelectorView.ShowDialog((Window)View);
        if (result != true)
        {
            return;
        }

        // Keeps the room list the selector loaded so that later calls can pass it back in.
        if (roomsSelectorViewModel.DbRoomInfos != null && DbRoomInfos == null)
        {
            DbRoomInfos = roomsSelectorViewModel.DbRoomInfos;
        }

        // The dialog returned true but did not yield exactly one room.
        if (roomsSelectorViewModel.SelectedRoomInfos.Count != 1)
        {
            await View.ShowError(L.Text["请选择一个房间"]);
            return;
        }

        RoomInfosDto newRoomInfo = roomsSelectorViewModel.SelectedRoomInfos.First();

        // The shallow copy keeps guest, dates and the other fields from the old record. Only the
        // location, lock, room type and price fields are replaced with the new room's values.
        BillRoomDto newBillRoom = oldBillRoom.ShallowCopy();
        newBillRoom.BuildingCode = newRoomInfo.bc;
        newBillRoom.LayerCode = newRoomInfo.lc;
        newBillRoom.RoomCode = newRoomInfo.rc;
        newBillRoom.SubRoomCode = newRoomInfo.sr;
        newBillRoom.RoomName = newRoomInfo.rn;
        newBillRoom.LockNo = newRoomInfo.ln;
        newBillRoom.RoomTypeId = newRoomInfo.ri;
        // The new room's rp is converted to decimal. If rp is absent, Price becomes null rather
        // than keeping the old price.
        newBillRoom.Price = newRoomInfo.rp.HasValue ? (decimal)newRoomInfo.rp.Value : null;

        // The new room starts with the old room's outstanding cards. For example, 3 made and 1
        // returned gives 2.
        newBillRoom.MakeCardCount = (oldBillRoom.MakeCardCount ?? 0) - (oldBillRoom.ReturnCardCount ?? 0);

        // The bill is read fresh from the server, not taken from the fields shown on screen.
        ResultDto<BillInfo> billInfoResult = await _httpClient.PostAsync<BillInfo>("/Api/BillInfo/ReadByBillNo/" + BillNo);
        if (!billInfoResult.Succeeded)
        {
            await View.ShowError(billInfoResult.Errors);
            return;
        }

        BillInfo billInfo = billInfoResult.Data!;

        var issueGuestCardView = Ioc.Default.GetRequiredService<IssueGuestCardView>();
        IssueGuestCardViewModel issueGuestCardViewModel = issueGuestCardView.ViewModel.AS<IssueGuestCardViewModel>();
        // In CHANGE_ROOM mode the dialog receives both records and lists only the new room as
        // awaiting issue.
        issueGuestCardViewModel.IssueGuestCardMode = IssueGuestCardMode.CHANGE_ROOM;
        issueGuestCardViewModel.BillInfo = billInfo;
        issueGuestCardViewModel.UnIssueBillRooms.Add(newBillRoom);
        issueGuestCardViewModel.OldBillRoom = oldBillRoom;
        issueGuestCardViewModel.NewBillRoom = newBillRoom;

        issueGuestCardView.ShowDialog((Window)View);
        await LoadData();
    }

    #endregion

    #region 补卡

    [ObservableProperty]
    public partial bool ReIssueCardIsEnabled { get; set; }

    /// <summary>
    /// The reissue dialog chooses the room and guest name. The consume-times dialog may then
    /// collect count entries, and the bill is refetched and passed with the chosen room to the
    /// issue-card dialog in REISSUE_CARD mode.
    /// </summary>
    [RelayCommand]
    public async Task ReIssueCard()
    {
        var reIssueGuestCardView = Ioc.Default.GetRequiredService<ReIssueGuestCardView>();
        ReIssueGuestCardViewModel reIssueGuestCardViewModel = reIssueGuestCardView.ViewModel.AS<ReIssueGuestCardViewModel>();

        reIssueGuestCardViewModel.BillNo = BillNo;
        reIssueGuestCardViewModel.DefaultSelectedBillRoom = SelectedBillRoom;
        // Offered only when the bill status code is not 3.
        reIssueGuestCardViewModel.ReIssueAbortOldCardIsEnabled = SelectedBillStatus?.TypeCode != 3;
        bool? result = reIssueGuestCardView.ShowDialog((Window)View);
        if (result != true)
        {
            return;
        }

        if (reIssueGuestCardViewModel.SelectedBillRoom == null)
        {
            await View.ShowError(L.Text["请选择房间"]);
            return;
        }

        List<ConsumeOrderTimesDto> consumeOrderTimes = [];
        // Count entries are collected only when the consume feature is on and the user ticked the
        // option. Otherwise an empty list is passed.
        if (_clientVar.EnableConsume == true && reIssueGuestCardViewModel.ConsumeOrderIsChecked)
        {
            var consumeOrderTimesView = Ioc.Default.GetRequiredService<ConsumeOrderTimesView>();
            ConsumeOrderTimesViewModel consumeOrderTimesViewModel = consumeOrderTimesView.ViewModel.AS<ConsumeOrderTimesViewModel>();
            BillRoomDto selectedBillRoom = reIssueGuestCardViewModel.SelectedBillRoom;
            // Whole calendar days between check-in and planned check-out, ignoring the time of
            // day. For example, in on the 10th at 23:00 and out on the 12th at 08:00 gives 2. Both
            // dates must be set.
            consumeOrderTimesViewModel.CheckInDays = (selectedBillRoom.PlanOutDate!.Value.Date - selectedBillRoom.InDate!.Value.Date).Days;
            consumeOrderTimesView.ShowDialog((Window)View);
            consumeOrderTimes.AddRange(consumeOrderTimesViewModel.ConsumeOrderTimes);
        }

        ResultDto<BillInfo> billInfoResult = await _httpClient.PostAsync<BillInfo>("/Api/BillInfo/ReadByBillNo/" + BillNo);
        if (!billInfoResult.Succeeded)
        {
            await View.ShowError(billInfoResult.Errors);
            return;
        }

        BillInfo billInfo = billInfoResult.Data!;
        // The name entered in the reissue dialog replaces the server's value in this copy only. It
        // is not saved here.
        billInfo.GuestName = reIssueGuestCardViewModel.GuestName;

        var issueGuestCardView = Ioc.Default.GetRequiredService<IssueGuestCardView>();
        IssueGuestCardViewModel issueGuestCardViewModel = issueGuestCardView.ViewModel.AS<IssueGuestCardViewModel>();
        issueGuestCardViewModel.IssueGuestCardMode = IssueGuestCardMode.REISSUE_CARD;
        issueGuestCardViewModel.ReIssueAbortOldCard = reIssueGuestCardViewModel.ReIssueAbortOldCard;
        issueGuestCardViewModel.BillInfo = billInfo;
        issueGuestCardViewModel.UnIssueBillRooms.Add(reIssueGuestCardViewModel.SelectedBillRoom);
        issueGuestCardViewModel.ConsumeOrderTimes = consumeOrderTimes;

        issueGuestCardView.ShowDialog((Window)View);
        await LoadData();
    }

    #endregion

    #region 复制卡

    [ObservableProperty]
    public partial bool IssueDuplicateCardIsEnabled { get; set; }

    /// <summary>
    /// Same flow as ReIssueCard, but the guest's ID type and code are also taken from the dialog.
    /// REISSUE_CARD mode is used with ReIssueAbortOldCard forced to false.
    /// </summary>
    [RelayCommand]
    public async Task IssueDuplicateCard()
    {
        var issueDuplicateCardView = Ioc.Default.GetRequiredService<IssueDuplicateCardView>();
        IssueDuplicateCardViewModel issueDuplicateCardViewModel = issueDuplicateCardView.ViewModel.AS<IssueDuplicateCardViewModel>();

        issueDuplicateCardViewModel.BillNo = BillNo;
        issueDuplicateCardViewModel.DefaultSelectedBillRoom = SelectedBillRoom;
        bool? result = issueDuplicateCardView.ShowDialog((Window)View);
        if (result != true)
        {
            return;
        }

        if (issueDuplicateCardViewModel.SelectedBillRoom == null)
        {
            await View.ShowError(L.Text["请选择房间"]);
            return;
        }

        List<ConsumeOrderTimesDto> consumeOrderTimes = [];
        if (_clientVar.EnableConsume == true && issueDuplicateCardViewModel.ConsumeOrderIsChecked)
        {
            var consumeOrderTimesView = Ioc.Default.GetRequiredService<ConsumeOrderTimesView>();
            ConsumeOrderTimesViewModel consumeOrderTimesViewModel = consumeOrderTimesView.ViewModel.AS<ConsumeOrderTimesViewModel>();
            BillRoomDto selectedBillRoom = issueDuplicateCardViewModel.SelectedBillRoom;
            consumeOrderTimesViewModel.CheckInDays = (selectedBillRoom.PlanOutDate!.Value.Date - selectedBillRoom.InDate!.Value.Date).Days;
            consumeOrderTimesView.ShowDialog((Window)View);
            consumeOrderTimes.AddRange(consumeOrderTimesViewModel.ConsumeOrderTimes);
        }

        ResultDto<BillInfo> billInfoResult = await _httpClient.PostAsync<BillInfo>("/Api/BillInfo/ReadByBillNo/" + BillNo);
        if (!billInfoResult.Succeeded)
        {
            await View.ShowError(billInfoResult.Errors);
            return;
        }

        BillInfo billInfo = billInfoResult.Data!;
        billInfo.GuestName = issueDuplicateCardViewModel.GuestName;
        // A null paper-type selection sends a null IDType.
        billInfo.IDType = issueDuplicateCardViewModel.SelectedPaperType?.TypeCode;
        billInfo.IDCode = issueDuplicateCardViewModel.IDCode;

        var issueGuestCardView = Ioc.Default.GetRequiredService<IssueGuestCardView>();
        IssueGuestCardViewModel issueGuestCardViewModel = issueGuestCardView.ViewModel.AS<IssueGuestCardViewModel>();
        issueGuestCardViewModel.IssueGuestCardMode = IssueGuestCardMode.REISSUE_CARD;
        issueGuestCardViewModel.ReIssueAbortOldCard = false;
        issueGuestCardViewModel.BillInfo = billInfo;
        issueGuestCardViewModel.UnIssueBillRooms.Add(issueDuplicateCardViewModel.SelectedBillRoom);
        issueGuestCardViewModel.ConsumeOrderTimes = consumeOrderTimes;

        issueGuestCardView.ShowDialog((Window)View);
        await LoadData();
    }

    #endregion

    #region 续住

    [ObservableProperty]
    public partial bool ChangeTimeIsEnabled { get; set; }

    /// <summary>
    /// Requires a selected room whose Status is not 2. The dialog starts with that room preselected
    /// but may return several rooms, and all of them go to the issue-card dialog in CHANGE_TIME
    /// mode.
    /// </summary>
    [RelayCommand]
    public async Task ChangeTime()
    {
        if (SelectedBillRoom == null)
        {
            await View.ShowError(L.Text["请选择要续住的记录"]);
            return;
        }

        if (SelectedBillRoom.Status == 2)
        {
            await View.ShowError(L.Text["当前选择房间的状态不可用"]);
            return;
        }

        var changeGuestCardTimeView = Ioc.Default.GetRequiredService<ChangeGuestCardTimeView>();
        ChangeGuestCardTimeViewModel changeGuestCardTimeViewModel = changeGuestCardTimeView.ViewModel.AS<ChangeGuestCardTimeViewModel>();

        changeGuestCardTimeViewModel.BillNo = BillNo;
        changeGuestCardTimeViewModel.DefaultSelectedRooms = [SelectedBillRoom];
        bool? result = changeGuestCardTimeView.ShowDialog((Window)View);
        if (result != true)
        {
            return;
        }

        // A true dialog result with no rooms selected is still treated as an error.
        if (changeGuestCardTimeViewModel.SelectedRoomInfos.Count == 0)
        {
            await View.ShowError(L.Text["请选择房间"]);
            return;
        }

        ResultDto<BillInfo> billInfoResult = await _httpClient.PostAsync<BillInfo>("/Api/BillInfo/ReadByBillNo/" + BillNo);
        if (!billInfoResult.Succeeded)
        {
            await View.ShowError(billInfoResult.Errors);
            return;
        }

        BillInfo billInfo = billInfoResult.Data!;

        var issueGuestCardView = Ioc.Default.GetRequiredService<IssueGuestCardView>();
        IssueGuestCardViewModel issueGuestCardViewModel = issueGuestCardView.ViewModel.AS<IssueGuestCardViewModel>();
        issueGuestCardViewModel.IssueGuestCardMode = IssueGuestCardMode.CHANGE_TIME;
        issueGuestCardViewModel.BillInfo = billInfo;
        issueGuestCardViewModel.UnIssueBillRooms.AddRange(changeGuestCardTimeViewModel.SelectedRoomInfos.ToArray());

        issueGuestCardView.ShowDialog((Window)View);
        await LoadData();
    }

    #endregion

    #region 离店

    [ObservableProperty]
    public partial bool CheckOutIsEnabled { get; set; }

    /// <summary>
    /// Room data is refetched from the server instead of reusing BillRooms, so counts are current.
    /// Only rooms with Status 0, 1 or 3 are offered for check-out, each with its remaining card
    /// count. For example, 4 made and 1 returned gives 3.
    /// </summary>
    [RelayCommand]
    public async Task CheckOut()
    {
        var returnGuestCardView = Ioc.Default.GetRequiredService<ReturnGuestCardView>();
        ReturnGuestCardViewModel returnGuestCardViewModel = returnGuestCardView.ViewModel.AS<ReturnGuestCardViewModel>();

        ResultDto<BillInfo> billInfoResult = await _httpClient.PostAsync<BillInfo>("/Api/BillInfo/ReadByBillNo/" + BillNo);
        if (!billInfoResult.Succeeded)
        {
            await View.ShowError(billInfoResult.Errors);
            return;
        }

        returnGuestCardViewModel.BillInfo = billInfoResult.Data!;

        ResultDto<List<BillRoomDto>> billRoomResult = await _httpClient.PostAsync<List<BillRoomDto>>("/Api/BillRooms/GetBillRooms/" + BillNo);
        if (!billRoomResult.Succeeded)
        {
            await View.ShowError(billRoomResult.Errors);
            return;
        }

        foreach (BillRoomDto billRoom in billRoomResult.Data!)
        {
            if (billRoom.Status is 0 or 1 or 3)
            {
                billRoom.RemainCardCount = (billRoom.MakeCardCount ?? 0) - (billRoom.ReturnCardCount ?? 0);
                returnGuestCardViewModel.UnReturnBillRooms.Add(billRoom);
            }
        }

        returnGuestCardView.ShowDialog((Window)View);
        await LoadData();
    }

    #endregion

    /// <summary>
    /// Closes the hosting window. No data is reloaded or saved.
    /// </summary>
    [RelayCommand]
    public void Close()
    {
        ((Window)View).Close();
    }
}
