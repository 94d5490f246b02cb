/*
 * Drives a dialog that writes guest key cards for the rooms of a bill, in one of four modes: new
 * card, changed validity, changed room or reissue. Loaded sets the titles and options, then starts
 * MakeCardTask, a polling loop that reads the card reported in the shared ClientVar, checks the
 * card and the target room against the server, writes the card through MakeGuestCardService, reads
 * its end time back and saves the record. Each saved card moves one count of a room from
 * UnIssueBillRooms to IssueedBillRooms and updates IssueProgress, and the dialog closes when no
 * room is left. The loop holds Semaphore for each pass, so the delete and no-card commands run
 * only between passes, and ClientVar.IsMakingCard is true while a card is being written and saved.
 * BillInfo, the mode, the room list and, for room changes, OldBillRoom and NewBillRoom must be set
 * before Loaded runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Shared;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Dtos.CardStates;
using ObdaNo.Domain.Model.Dtos.ConsumeServices;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using Furion.Localization;
using Infrastructure.Shared;
using Infrastructure.Shared.Models;
using LockSDK.Service;
using Serilog;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.BillInfos;

public partial class IssueGuestCardViewModel : ViewModelBase
{
    private HttpClient _httpClient;
    private MakeGuestCardService _makeGuestCardService;
    private ReaderService _readerService;
    /// <summary>
    /// Shared beyond this view: the loop reads CurrCardCode and CurrCardTypeCode from it on each
    /// pass and sets IsMakingCard, which the commands below also check before touching the room
    /// lists.
    /// </summary>
    private ClientVar _clientVar;
    private SystemConfigService _systemConfigService;

    public IssueGuestCardViewModel(HttpClient httpClient, MakeGuestCardService makeGuestCardService, ReaderService readerService, ClientVar clientVar, SystemConfigService systemConfigService)
    {
        _httpClient = httpClient;
        _makeGuestCardService = makeGuestCardService;
        _readerService = readerService;
        _clientVar = clientVar;
        _systemConfigService = systemConfigService;

        Semaphore = new SemaphoreSlim(1, 1);
    }

    /// <summary>
    /// One slot, so the making loop and the two list-editing commands take turns; a command waiting
    /// here runs only between two loop passes.
    /// </summary>
    private SemaphoreSlim Semaphore { get; }

    #region 属性

    /// <summary>
    /// Read from the server in Loaded; the loop consults its no-card, auto-overwrite,
    /// abort-old-card and lock-opening switches.
    /// </summary>
    public SystemConfig SystemConfig { get; set; } = null!;
    /// <summary>
    /// Set by the caller before Loaded; it picks the titles, the card checks, the room checks, the
    /// key type rule and whether consume orders are copied.
    /// </summary>
    public IssueGuestCardMode IssueGuestCardMode { get; set; }

    [ObservableProperty] private string _title = "Loading";
    [ObservableProperty] private bool _includeConsumeOrderIsEnabled = true;
    [ObservableProperty] private bool _includeConsumeOrderIsChecked = true;
    [ObservableProperty] private bool _checkInNoCardIsEnabled;
    [ObservableProperty] private Visibility _checkInNoCardVisibility = Visibility.Collapsed;
    [ObservableProperty] private string _checkInNoCardTitle = "Loading";
    public BillInfo BillInfo { get; set; } = null!;
    /// <summary>
    /// Rooms still needing cards; MakeCardCount on each entry is the number of cards still to write
    /// for that room.
    /// </summary>
    [ObservableProperty] private ObservableCollection<BillRoomDto> _unIssueBillRooms = new ObservableCollection<BillRoomDto>();
    [ObservableProperty] private BillRoomDto? _selectedUnIssueBillRoom;
    /// <summary>
    /// Rooms with cards already handled; entries added by the loop are shallow copies whose
    /// MakeCardCount counts written cards, while entries added by CheckInNoCard are the room
    /// objects themselves with count 0.
    /// </summary>
    [ObservableProperty] private ObservableCollection<BillRoomDto> _issueedBillRooms = new ObservableCollection<BillRoomDto>();
    /// <summary>
    /// Filled from the old card's consume orders in Switch and Transfer modes when consumption is
    /// on, and sent with every save.
    /// </summary>
    public List<ConsumeOrderTimesDto> ConsumeOrderTimes { get; set; } = new();
    /// <summary>
    /// In Transfer mode the presented card must belong to OldBillRoom, and both room names appear
    /// in the title; OldBillRoom is also sent with the no-card request.
    /// </summary>
    public BillRoomDto OldBillRoom { get; set; } = null!;
    public BillRoomDto NewBillRoom { get; set; } = null!;
    /// <summary>
    /// Cleared only after a successful save, so a failed write or a failed save keeps the request
    /// for the next card.
    /// </summary>
    public bool ReIssueAbortOldCard { get; set; } = false;

    [ObservableProperty] private string _issueHint = null!;
    [ObservableProperty] private double _issueProgress = 0;
    /// <summary>
    /// Set only by CloseView; the loop checks it at the top of each pass while holding Semaphore
    /// and exits.
    /// </summary>
    private bool _killMakeCardTask = false;
    /// <summary>
    /// Holds the running loop itself, not the outer StartNew task, so CloseView can wait for the
    /// loop to finish.
    /// </summary>
    private Task _makeCardTask = null!;

    /// <summary>
    /// Filled after each successful save; a card whose code is already in the list is refused, so
    /// one card is not written twice in a session.
    /// </summary>
    public List<string> IssuedCardList { get; set; } = new List<string>();

    #endregion

    /// <summary>
    /// Sets the mode-dependent titles and option states, picks the first room if none was
    /// preselected, and starts the making loop without waiting for it to end.
    /// </summary>
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        SystemConfig = await _systemConfigService.GetConfigAsync();
        // Every listed mode keeps the no-card button collapsed; Reissue leaves CheckInNoCardTitle
        // at its initial value.
        switch (IssueGuestCardMode)
        {
            case IssueGuestCardMode.IssueGuestCard:
                Title = L.Text["发新宾客卡"];
                CheckInNoCardTitle = L.Text["无卡入住"];
                CheckInNoCardVisibility = Visibility.Collapsed;
                break;
            case IssueGuestCardMode.SwitchGuestCard:
                Title = L.Text["更改宾客卡有效期"];
                CheckInNoCardTitle = L.Text["无卡续住"];
                CheckInNoCardVisibility = Visibility.Collapsed;
                break;
            case IssueGuestCardMode.TransferGuestCard:
                // In this mode OldBillRoom and NewBillRoom must be assigned before Loaded, or this
                // line throws NullReferenceException.
                Title = L.Text["更改宾客卡房号"] + $"({OldBillRoom.RoomName} >> {NewBillRoom.RoomName})";
                CheckInNoCardTitle = L.Text["无卡换房"];
                CheckInNoCardVisibility = Visibility.Collapsed;
                break;
            case IssueGuestCardMode.ReissueGuestCard:
                Title = L.Text["补发宾客卡"];
                CheckInNoCardVisibility = Visibility.Collapsed;
                break;
            default:
                break;
        }

        // Both halves of this condition reduce to the same test, so the no-card option is enabled
        // when System_CanCheckInNoCard is true and the mode is not Reissue, whether or not the
        // bill is a plan. Nothing here sets it back to false; it starts false.
        if (!BillInfo.IsPlan() && (SystemConfig.System_CanCheckInNoCard == true && IssueGuestCardMode != IssueGuestCardMode.ReissueGuestCard) || (BillInfo.IsPlan() && (SystemConfig.System_CanCheckInNoCard == true && IssueGuestCardMode != IssueGuestCardMode.ReissueGuestCard)))
        {
            CheckInNoCardIsEnabled = true;
        }

        //是否启用消费卡
        if (_clientVar.EnableConsume == true)
        {
            // When consumption is off the option is both disabled and unchecked, so every save
            // request built by the loop sends IncludeConsumeOrderIsChecked as false.
            IncludeConsumeOrderIsEnabled = true;
            IncludeConsumeOrderIsChecked = true;
        }
        else
        {
            IncludeConsumeOrderIsEnabled = false;
            IncludeConsumeOrderIsChecked = false;
        }

        // A room chosen by the caller is kept; otherwise the first room is taken, or null when the
        // list is empty.
        SelectedUnIssueBillRoom ??= UnIssueBillRooms.FirstOrDefault();

        IssueProgress = 0;
        // With an empty list the hint shows N/A, and the loop closes the view on its first pass.
        IssueHint = L.Text["准备制{0}房的房卡,请放卡到发卡机上", SelectedUnIssueBillRoom?.RoomName ?? "N/A"];
        // StartNew with an async delegate returns a Task<Task>; awaiting it yields the inner task
        // once the loop reaches its first await, so Loaded returns while the loop keeps running
        // and _makeCardTask tracks the loop itself.
        _makeCardTask = await Task.Factory.StartNew(MakeCardTask);
    }

    /// <summary>
    /// Runs until the room list empties, CloseView sets the kill flag or an exception escapes. Each
    /// pass waits for a card, checks it, picks the target room, checks the room, chooses the key
    /// type, writes the card, reads its end time back, saves and moves one count to the issued
    /// list; any failed check sets IssueHint, sleeps and starts a new pass with whatever card is
    /// then on the reader.
    /// </summary>
    public async Task MakeCardTask()
    {
        #region MyRegion

        // Any exception from a pass, including a null InDate or PlanOutDate read with .Value, ends
        // the whole loop; the catch logs it and shows its message, and the outer finally clears
        // IsMakingCard.
        try
        {
            while (true)
            {
                try
                {
                    // Held for the whole pass; continue and break both go through the inner
                    // finally, which releases it.
                    await Semaphore.WaitAsync();
                    if (_killMakeCardTask)
                    {
                        break;
                    }

                    // With nothing left the loop clears the shared flag and closes. CloseView is
                    // not awaited here: it sets the kill flag and returns at its first delay, and
                    // its wait ends once this break completes the task.
                    if (UnIssueBillRooms.Count == 0)
                    {
                        _clientVar.IsMakingCard = false;
                        CloseView();
                        break;
                    }

                    //未准备好制卡
                    if (_clientVar.IsMakingCard == true)
                    {
                        // This loop clears the flag on every path after setting it, so a true
                        // value at the top of a pass comes from other code sharing ClientVar; the
                        // loop only polls every 250 ms until it clears.
                        IssueHint = L.Text["正在制卡，请稍等..."];
                        await Task.Delay(250);
                        continue;
                    }

                    //没有卡
                    if (_clientVar.CurrCardCode.IsNullOrEmpty())
                    {
                        // Switch and Transfer ask for the old card, the other modes for a card for
                        // the next room. First() cannot throw here because an empty list already
                        // ended the loop earlier in the pass.
                        IssueHint = IssueGuestCardMode switch
                        {
                            IssueGuestCardMode.IssueGuestCard => L.Text["准备制{0}房的房卡,请放卡到发卡机上", UnIssueBillRooms.First().RoomName],
                            IssueGuestCardMode.SwitchGuestCard => L.Text["请放原客人的房卡到发卡机上"],
                            IssueGuestCardMode.TransferGuestCard => L.Text["请放原{0}房卡到发卡机上", OldBillRoom.RoomName],
                            IssueGuestCardMode.ReissueGuestCard => L.Text["准备补发{0}房的房卡,请放卡到发卡机上", UnIssueBillRooms.First().RoomName],
                            _ => IssueHint
                        };
                        await Task.Delay(500);
                        continue;
                    }

                    //授权卡
                    if (_clientVar.CurrCardCode.IsNotNullOrEmpty() && _clientVar.CurrCardTypeCode == 0)
                    {
                        // Type code 0 is refused before any server call; the checks below treat
                        // type code 1 as a guest card.
                        IssueHint = L.Text["系统不允许对授权卡操作"];
                        await Task.Delay(250);
                        continue;
                    }

                    if (IssuedCardList.Contains(_clientVar.CurrCardCode))
                    {
                        IssueHint = L.Text["当前卡已制卡成功，请换卡"];
                        await Task.Delay(250);
                        continue;
                    }

                    IssueHint = L.Text["正在检查当前卡信息，请稍候..."];

                    // A successful result with null Data means the server has no record of the
                    // card: Issue and Reissue treat it as a blank card, while Switch and Transfer
                    // reject it.
                    var cardInfoResult = await _httpClient.PostAsync<CardInfoDto>($"/Api/CardState/GetCardInfoByCardCode/{_clientVar.CurrCardCode}");
                    if (!cardInfoResult.Succeeded)
                    {
                        IssueHint = cardInfoResult.Errors!;
                        await Task.Delay(1250);
                        continue;
                    }

                    var currentCardInfo = cardInfoResult.Data;
                    switch (IssueGuestCardMode)
                    {
                        case IssueGuestCardMode.IssueGuestCard:
                            if (currentCardInfo != null)
                            {
                                // A card is refused as in use only when it is active (State 1), is
                                // a guest card, automatic overwrite is off, and its CheckOutDate
                                // is still ahead; a card whose stay ended yesterday is written
                                // over.
                                if (currentCardInfo.State == 1 && _clientVar.CurrCardTypeCode == 1 && SystemConfig.System_CanAutoOverwriteGuestCard != true)
                                {
                                    if (DateTime.Now < currentCardInfo.CheckOutDate)
                                    {
                                        IssueHint = L.Text["当前卡已被{0}房使用", currentCardInfo.RoomName ?? "N/A"];
                                        await Task.Delay(1250);
                                        continue;
                                    }
                                }
                            }

                            // An unknown card gets a placeholder record with State 0 and
                            // LastMakeCardAutoCode 0, so the save request still carries a card
                            // record.
                            currentCardInfo ??= new CardInfoDto()
                            {
                                CardCode = _clientVar.CurrCardCode!,
                                LastMakeCardAutoCode = 0,
                                State = 0
                            };

                            // New cards go to the first room in the list, so room counts are used
                            // up in list order.
                            SelectedUnIssueBillRoom = UnIssueBillRooms.First();
                            break;
                        case IssueGuestCardMode.SwitchGuestCard:
                            // Changing validity needs a card the server ties to a room, still
                            // active and not returned.
                            if (currentCardInfo?.RoomName == null || currentCardInfo.ReturnCardDate != null || currentCardInfo.State != 1)
                            {
                                IssueHint = L.Text["未找到当前卡信息或者当前卡已回收"];
                                await Task.Delay(1250);
                                continue;
                            }

                            if (_clientVar.CurrCardTypeCode != 1)
                            {
                                IssueHint = L.Text["当前卡不是宾客卡"];
                                await Task.Delay(1250);
                                continue;
                            }

                            // The card picks the room: only an unissued entry with the card's room
                            // name can be renewed, so cards for several rooms can be presented in
                            // any order.
                            SelectedUnIssueBillRoom = UnIssueBillRooms.FirstOrDefault(b => b.RoomName == currentCardInfo.RoomName);
                            if (SelectedUnIssueBillRoom == null)
                            {
                                IssueHint = L.Text["当前卡未在续住房间列表范围内"];
                                await Task.Delay(1250);
                                continue;
                            }

                            break;
                        case IssueGuestCardMode.TransferGuestCard:
                            if (currentCardInfo?.RoomName == null || currentCardInfo.ReturnCardDate != null || currentCardInfo.State != 1)
                            {
                                IssueHint = L.Text["未找到当前卡信息或者当前卡已回收"];
                                await Task.Delay(1250);
                                continue;
                            }

                            if (_clientVar.CurrCardTypeCode != 1)
                            {
                                IssueHint = L.Text["当前卡不是宾客卡"];
                                await Task.Delay(1250);
                                continue;
                            }

                            // The card must come from the old room; the new card then targets the
                            // first unissued entry.
                            if (OldBillRoom.RoomName != currentCardInfo.RoomName)
                            {
                                IssueHint = L.Text["当前卡不是原{0}房的房卡", OldBillRoom.RoomName];
                                await Task.Delay(1250);
                                continue;
                            }

                            SelectedUnIssueBillRoom = UnIssueBillRooms.First();
                            break;
                        case IssueGuestCardMode.ReissueGuestCard:
                            // Reissue applies the same in-use test and placeholder record as a new
                            // card.
                            if (currentCardInfo != null)
                            {
                                if (currentCardInfo.State == 1 && _clientVar.CurrCardTypeCode == 1 && SystemConfig.System_CanAutoOverwriteGuestCard != true)
                                {
                                    if (DateTime.Now < currentCardInfo.CheckOutDate)
                                    {
                                        IssueHint = L.Text["当前卡已被{0}房使用", currentCardInfo.RoomName ?? "N/A"];
                                        await Task.Delay(1250);
                                        continue;
                                    }
                                }
                            }

                            currentCardInfo ??= new CardInfoDto()
                            {
                                CardCode = _clientVar.CurrCardCode!,
                                LastMakeCardAutoCode = 0,
                                State = 0
                            };

                            SelectedUnIssueBillRoom = UnIssueBillRooms.First();
                            break;
                    }

                    IssueHint = L.Text["正在检查当前发卡房间信息，请稍候..."];
                    if (SelectedUnIssueBillRoom == null)
                    {
                        IssueHint = L.Text["未找到发卡房间信息"];
                        await Task.Delay(250);
                        continue;
                    }

                    // The server's current room record drives both the room checks and the key
                    // type below, and it is read again on every pass.
                    var curRoom = await _httpClient.PostAsync<RoomInfo>("/Api/RoomInfo/ReadByRoomName/" + SelectedUnIssueBillRoom.RoomName);
                    if (!curRoom.Succeeded || curRoom.Data == null)
                    {
                        IssueHint = curRoom.Errors!;
                        await Task.Delay(250);
                        continue;
                    }

                    var roomInfo = curRoom.Data;

                    switch (IssueGuestCardMode)
                    {
                        case IssueGuestCardMode.IssueGuestCard:
                        case IssueGuestCardMode.TransferGuestCard:
                            // Room checks run only before the first card of a room; once the room
                            // is in IssueedBillRooms its further cards skip them.
                            if (IssueedBillRooms.All(b => b.RoomName != SelectedUnIssueBillRoom.RoomName))
                            {
                                // A reservation needs no other reservation on the room and an
                                // InDate no earlier than the current guest's CheckOutDate; for
                                // example InDate 14:00 against CheckOutDate 12:00 passes.
                                if (SelectedUnIssueBillRoom.IsPlanOrder)
                                {
                                    if (roomInfo.PlanCheckInDate != null)
                                    {
                                        IssueHint = L.Text["房间{0}已预订", roomInfo.RoomName];
                                        await Task.Delay(1250);
                                        continue;
                                    }

                                    if (roomInfo.CheckOutDate != null && SelectedUnIssueBillRoom.InDate < roomInfo.CheckOutDate)
                                    {
                                        IssueHint = L.Text["房间{0}预订入住时间要大于在住客人的预离时间", roomInfo.RoomName];
                                        await Task.Delay(1250);
                                        continue;
                                    }
                                }
                                else
                                {
                                    // An immediate stay needs StatusCode 0 and must end no later
                                    // than any reservation's PlanCheckInDate; equal times pass
                                    // because the test is strict.
                                    if (roomInfo.StatusCode != 0)
                                    {
                                        IssueHint = L.Text["房间{0}不存在或不可用", roomInfo.RoomName];
                                        await Task.Delay(1250);
                                        continue;
                                    }

                                    if (roomInfo.PlanCheckInDate != null && SelectedUnIssueBillRoom.PlanOutDate > roomInfo.PlanCheckInDate)
                                    {
                                        IssueHint = L.Text["房间{0}预离时间要小于预订客人的入住时间", roomInfo.RoomName];
                                        await Task.Delay(1250);
                                        continue;
                                    }
                                }
                            }

                            break;
                        case IssueGuestCardMode.SwitchGuestCard:
                            // Renewal of a non-plan room only checks the new PlanOutDate against a
                            // reservation; Reissue skips room checks entirely.
                            if (!SelectedUnIssueBillRoom.IsPlanOrder)
                            {
                                if (roomInfo.PlanCheckInDate != null && SelectedUnIssueBillRoom.PlanOutDate > roomInfo.PlanCheckInDate)
                                {
                                    IssueHint = L.Text["房间{0}预离时间要小于预订客人的入住时间", roomInfo.RoomName];
                                    await Task.Delay(1250);
                                    continue;
                                }
                            }

                            break;
                        case IssueGuestCardMode.ReissueGuestCard:
                            break;
                    }

                    //keytype (N:新授权卡 D:删除授权卡)
                    string keyType = "N";
                    bool abortOldCardUsed = false;
                    // Plan bills and free rooms (StatusCode 0) get N; an occupied room (StatusCode
                    // 1) uses the mode's rule below; any other status stops the pass.
                    if (BillInfo.IsPlan())
                    {
                        keyType = "N";
                    }
                    else
                    {
                        if (roomInfo.StatusCode == 0)
                        {
                            keyType = "N";
                        }
                        else if (roomInfo.StatusCode == 1)
                        {
                            switch (IssueGuestCardMode)
                            {
                                case IssueGuestCardMode.IssueGuestCard:
                                case IssueGuestCardMode.TransferGuestCard:
                                    // System_AbortOldGuestCard selects N over D for new and moved
                                    // cards on an occupied room.
                                    keyType = (SystemConfig.System_AbortOldGuestCard == true ? "N" : "D");
                                    break;
                                case IssueGuestCardMode.SwitchGuestCard:
                                    // Renewal keeps the key type recorded for the presented card.
                                    keyType = currentCardInfo.KeyType!;
                                    break;
                                case IssueGuestCardMode.ReissueGuestCard:
                                    // The abort-old-card request is consumed by the first reissued
                                    // card that is saved. Later cards in the same session fall back to "D".
                                    if (ReIssueAbortOldCard)
                                    {
                                        keyType = "N";
                                        abortOldCardUsed = true;
                                    }
                                    else
                                    {
                                        keyType = "D";
                                    }

                                    break;
                            }
                        }
                        else
                        {
                            IssueHint = L.Text["当前房态不可入住"];
                            await Task.Delay(250);
                            continue;
                        }
                    }

                    switch (IssueGuestCardMode)
                    {
                        case IssueGuestCardMode.SwitchGuestCard:
                        case IssueGuestCardMode.TransferGuestCard:
                            // Only Switch and Transfer copy consume orders from the old card; the
                            // list is cleared first so a retried pass does not add them twice.
                            if (_clientVar.EnableConsume == true)
                            {
                                // The orders are looked up by the old card record's AutoCode, and
                                // a failed lookup retries the whole pass.
                                var consumeOrderResult = await _httpClient.PostAsync<List<CardConsumeOrders>>($"/Api/CardConsumeOrders/GetConsumeOrderDetailByOrderNo/{currentCardInfo.AutoCode}");
                                if (!consumeOrderResult.Succeeded)
                                {
                                    IssueHint = consumeOrderResult.Errors!;
                                    await Task.Delay(250);
                                    continue;
                                }

                                ConsumeOrderTimes.Clear();
                                foreach (var order in consumeOrderResult.Data!)
                                {
                                    // Null counts become 0, and ConsumeTimes is OrderTimes minus
                                    // LeftTimes; for example 5 ordered and 2 left give 3 consumed.
                                    var newConsumDto = new ConsumeOrderTimesDto()
                                    {
                                        AutoCode = order.AutoCode,
                                        TypeCode = order.TypeCode,
                                        OrderTimes = order.OrderTimes.GetValueOrDefault(),
                                        ConsumeTimes = order.OrderTimes.GetValueOrDefault() - order.LeftTimes.GetValueOrDefault(),
                                        LeftTimes = order.LeftTimes.GetValueOrDefault()
                                    };
                                    ConsumeOrderTimes.Add(newConsumDto);
                                }
                            }

                            break;
                    }

                    // From here until the save finishes the shared flag is true, so the commands
                    // below return without changing anything.
                    _clientVar.IsMakingCard = true;
                    IssueHint = L.Text["正在制卡，请稍候..."];
                    // The main lock number and the extra rooms' lock list, joined by a space.
                    string roomLockNo = SelectedUnIssueBillRoom.LockNo + " " + SelectedUnIssueBillRoom.ExtRoomsLockNoList;
                    bool canOpenDbLock = SystemConfig.System_GuestCardCanOpenDBLock == true;
                    bool isPlanRoom = SelectedUnIssueBillRoom.IsPlanOrder;
                    // The save request carries this same room object, so the key type chosen above
                    // reaches the server through it.
                    SelectedUnIssueBillRoom.KeyType = keyType; //重要!
                    // InDate and PlanOutDate must be set; .Value on a null throws and ends the
                    // loop. The keyType == "N" argument passes the key type choice as a boolean.
                    var makeGuestCard = await _makeGuestCardService.MakeGuestCard(
                        roomLockNo,
                        SelectedUnIssueBillRoom.AreaList,
                        SelectedUnIssueBillRoom.FloorList ?? "",
                        SelectedUnIssueBillRoom.InDate.Value,
                        SelectedUnIssueBillRoom.PlanOutDate.Value,
                        canOpenDbLock,
                        false,
                        isPlanRoom,
                        false,
                        keyType == "N",
                        View
                    );
                    // A failed write clears the flag and retries with whatever card is then on the
                    // reader.
                    if (makeGuestCard.Status == ResultStatus.Fail)
                    {
                        _clientVar.IsMakingCard = false;
                        IssueHint = makeGuestCard.Message!.TranslateErrorX();
                        await Task.Delay(1250);
                        continue;
                    }

                    //同步卡有效期
                    var getCardResult = await _readerService.LS_GetCardInformation(1720210858);
                    // On success the room's PlanOutDate is replaced by the end time read from the
                    // card, so the record saved below matches the card; this changes the list
                    // entry itself, so later cards for the same room use that end time. On failure
                    // the requested PlanOutDate is kept.
                    if (getCardResult.Status == ResultStatus.Success)
                    {
                        SelectedUnIssueBillRoom.PlanOutDate = getCardResult.Data.EDateTime.ToDateTime();
                    }


                    //保存信息
                    IssueHint = L.Text["正在保存信息，请稍候..."];
                    var dto = new IssueGuestCardDto()
                    {
                        IssueGuestCardMode = IssueGuestCardMode,
                        BillInfo = BillInfo,
                        BillRoom = SelectedUnIssueBillRoom,
                        IncludeConsumeOrderIsChecked = IncludeConsumeOrderIsChecked,
                        ConsumeOrderTimes = ConsumeOrderTimes,
                        CurrentCardInfo = currentCardInfo,
                    };
                    // The card is already written at this point; a failed save clears the flag,
                    // keeps the error on screen for 10 seconds and starts a new pass, and the
                    // card's code is not added to IssuedCardList.
                    var resultDto = await _httpClient.PostJsonAsync<IssueGuestCardDto, IssueGuestCardReturnDto>("/Api/MakeCardRecord/IssueGuestCard", dto);
                    if (!resultDto.Succeeded)
                    {
                        _clientVar.IsMakingCard = false;
                        IssueHint = resultDto.Errors!;
                        await Task.Delay(10000);
                        continue;
                    }

                    // A bill without a number takes the one the server returns, so later saves in
                    // this session send BillInfo with that number.
                    if (BillInfo.BillNo.IsNullOrWhiteSpace())
                    {
                        BillInfo.BillNo = resultDto.Data.BillNo;
                    }

                    // Consumes the reissue abort request only now, after a successful save.
                    if (abortOldCardUsed)
                    {
                        ReIssueAbortOldCard = false;
                    }

                    _clientVar.IsMakingCard = false;
                    IssueHint = L.Text["制卡成功，请换卡"];
                    // The string MakeGuestCard returned is recorded; the check near the top of the
                    // pass compares CurrCardCode against this list.
                    IssuedCardList.Add(makeGuestCard.Data!);

                    //更新界面列表
                    RemoveItemFromLeftToRight(SelectedUnIssueBillRoom);

                    // Progress is issued counts over remaining plus issued counts; for example
                    // room A needing 2 and room B needing 1 give 1 / (1 + 1 + 1) * 100 ≈ 33.3
                    // after the first card for A. An empty total shows 0.
                    var total = UnIssueBillRooms.Sum(b => b.MakeCardCount ?? 0) + IssueedBillRooms.Sum(b => b.MakeCardCount ?? 0);
                    IssueProgress = total == 0 ? 0 : IssueedBillRooms.Sum(b => b.MakeCardCount ?? 0) * 1.0 / total * 100;

                    //清空未发卡列表
                    if (UnIssueBillRooms.Count == 0)
                    {
                        // The last card closes the view from inside the loop, and the break ends
                        // the task CloseView waits on.
                        IssueHint = L.Text["已完成发卡任务"];
                        await Task.Delay(250);
                        CloseView();
                        break;
                    }

                    await Task.Delay(250);
                }
                finally
                {
                    Semaphore.Release();

                    // This 50 ms gap falls after Semaphore is released, between passes, while a
                    // waiting command can hold it.
                    await Task.Delay(50);
                }
            }
        }
        catch (Exception ex)
        {
            // Reached once per loop lifetime, since the catch sits outside the while.
            Log.Error(ex.ToString());
            IssueHint = ex.Message;
        }
        finally
        {
            _clientVar.IsMakingCard = false;
        }

        #endregion
    }


    /// <summary>
    /// Moves one card's count from the unissued entry to its issued twin. The loop runs on a pool
    /// thread, so the changes are marshalled through View.Dispatcher. Example: room A with
    /// MakeCardCount 2 becomes left 1 and right 1, then left 0 (removed) and right 2. The issued
    /// side is a shallow copy starting at 0, so the two entries' counts change independently.
    /// </summary>
    private void RemoveItemFromLeftToRight(BillRoomDto? selectedUnIssueBillRoom)
    {
        View.Dispatcher.Invoke(() =>
        {
            #region 添加到已发卡列表

            if (selectedUnIssueBillRoom == null)
            {
                return;
            }

            if (IssueedBillRooms.FirstOrDefault(b => b.RoomName == selectedUnIssueBillRoom.RoomName) == null)
            {
                var temp = selectedUnIssueBillRoom.ShallowCopy();
                temp.MakeCardCount = 0;
                IssueedBillRooms.Add(temp);
            }

            selectedUnIssueBillRoom.MakeCardCount = selectedUnIssueBillRoom.MakeCardCount - 1;
            // The issued entry is found by RoomName, so a copy added for an earlier card of the
            // same room keeps counting up.
            IssueedBillRooms.First(b => b.RoomName == selectedUnIssueBillRoom.RoomName).MakeCardCount = IssueedBillRooms.First(b => b.RoomName == selectedUnIssueBillRoom.RoomName).MakeCardCount + 1;
            if (selectedUnIssueBillRoom.MakeCardCount == 0)
            {
                // Removal is by name, so every unissued entry for that room goes at once.
                UnIssueBillRooms.RemoveWhere(r => r.RoomName == selectedUnIssueBillRoom.RoomName);
            }

            #endregion
        });
    }

    /// <summary>
    /// 删除制卡数量为0的房间
    /// </summary>
    /// <param name="roomName"></param>
    [RelayCommand]
    private async Task DeleteUnIssueRoom(string roomName)
    {
        // Runs only between loop passes and only while no card is being written. It removes every
        // unissued entry with the given name, whatever its count, then recomputes progress, which
        // rises as those counts leave the total: with left A=1 and B=1 and issued A=1 it is 33.3,
        // and deleting B gives 50. An early return still releases Semaphore through the finally.
        try
        {
            await Semaphore.WaitAsync();
            if (_clientVar.IsMakingCard == true)
            {
                return;
            }

            UnIssueBillRooms.RemoveWhere(r => r.RoomName == roomName);
            var total = UnIssueBillRooms.Sum(b => b.MakeCardCount ?? 0) + IssueedBillRooms.Sum(b => b.MakeCardCount ?? 0);
            IssueProgress = total == 0 ? 0 : IssueedBillRooms.Sum(b => b.MakeCardCount ?? 0) * 1.0 / total * 100;

            //清空未发卡列表
            if (UnIssueBillRooms.Count == 0)
            {
                // CloseView is called while Semaphore is still held and is not awaited; the loop,
                // once it gets Semaphore, sees the kill flag and exits.
                CloseView();
            }
            else
            {
                SelectedUnIssueBillRoom = UnIssueBillRooms.FirstOrDefault();
            }
        }
        catch (Exception e)
        {
            // Failures are shown in an error dialog instead of leaving the command.
            await View.ShowError(e.Message, "Error");
        }
        finally
        {
            Semaphore.Release();
        }
    }


    /// <summary>
    /// Records the selected room's stay without writing a card, after the same room checks as the
    /// making loop. Semaphore is released by hand when a card write is in progress, because the try
    /// whose finally releases it starts only after the loading indicator is shown.
    /// </summary>
    [RelayCommand]
    private async Task CheckInNoCard()
    {
        await Semaphore.WaitAsync();
        if (_clientVar.IsMakingCard == true)
        {
            Semaphore.Release();
            return;
        }

        var loading = View.ShowLoading("Loading");
        try
        {
            // With no selection the first room is used; an empty list returns through the finally.
            SelectedUnIssueBillRoom ??= UnIssueBillRooms.FirstOrDefault();
            if (SelectedUnIssueBillRoom == null)
            {
                return;
            }

            var curRoom = await _httpClient.PostAsync<RoomInfo>("/Api/RoomInfo/ReadByRoomName/" + SelectedUnIssueBillRoom.RoomName);
            if (!curRoom.Succeeded || curRoom.Data == null)
            {
                await View.ShowError(curRoom.Errors!, "Error");
                return;
            }

            var roomInfo = curRoom.Data;

            switch (IssueGuestCardMode)
            {
                case IssueGuestCardMode.IssueGuestCard:
                case IssueGuestCardMode.TransferGuestCard:
                    if (IssueedBillRooms.All(b => b.RoomName != SelectedUnIssueBillRoom.RoomName))
                    {
                        if (SelectedUnIssueBillRoom.IsPlanOrder)
                        {
                            if (roomInfo.PlanCheckInDate != null)
                            {
                                await View.ShowError(L.Text["房间{0}已预订", roomInfo.RoomName], "Error");
                                return;
                            }

                            if (roomInfo.CheckOutDate != null && SelectedUnIssueBillRoom.InDate < roomInfo.CheckOutDate)
                            {
                                await View.ShowError(L.Text["房间{0}预订入住时间要大于在住客人的预离时间", roomInfo.RoomName], "Error");
                                return;
                            }
                        }
                        else
                        {
                            if (roomInfo.StatusCode != 0)
                            {
                                await View.ShowError(L.Text["房间{0}不存在或不可用", roomInfo.RoomName], "Error");
                                return;
                            }

                            if (roomInfo.PlanCheckInDate != null && SelectedUnIssueBillRoom.PlanOutDate > roomInfo.PlanCheckInDate)
                            {
                                await View.ShowError(L.Text["房间{0}预离时间要小于预订客人的入住时间", roomInfo.RoomName], "Error");
                                return;
                            }
                        }
                    }

                    break;
                case IssueGuestCardMode.SwitchGuestCard:
                    if (!SelectedUnIssueBillRoom.IsPlanOrder)
                    {
                        if (roomInfo.PlanCheckInDate != null && SelectedUnIssueBillRoom.PlanOutDate > roomInfo.PlanCheckInDate)
                        {
                            await View.ShowError(L.Text["房间{0}预离时间要小于预订客人的入住时间", roomInfo.RoomName], "Error");
                            return;
                        }
                    }

                    break;
                case IssueGuestCardMode.ReissueGuestCard:
                    break;
            }

            //检查完成后保存信息
            var dto = new NoIssueGuestCardDto()
            {
                IssueGuestCardMode = IssueGuestCardMode,
                BillInfo = BillInfo,
                BillRoom = SelectedUnIssueBillRoom,
                OldBillRoom = OldBillRoom
            };
            // A failed request shows the server's error and changes no list.
            var resultDto = await _httpClient.PostJsonAsync<NoIssueGuestCardDto, NoIssueGuestCardReturnDto>("/Api/MakeCardRecord/NoIssueGuestCard", dto);
            if (!resultDto.Succeeded)
            {
                await View.ShowError(resultDto.Errors!, "Error");
                return;
            }

            // A bill without a number takes the one the server returns, as in the making loop.
            if (BillInfo.BillNo.IsNullOrWhiteSpace())
            {
                BillInfo.BillNo = resultDto.Data.BillNo;
            }

            if (SelectedUnIssueBillRoom != null)
            {
                // Unlike the card loop, the room object itself goes into the issued list with
                // count 0, so it adds nothing to the progress numerator, and the whole room leaves
                // the unissued list whatever count it had: with left A=2 and B=1, a no-card stay
                // for A gives a total of 1 and 0 % progress.
                if (IssueedBillRooms.All(b => b.RoomName != SelectedUnIssueBillRoom.RoomName))
                {
                    SelectedUnIssueBillRoom.MakeCardCount = 0;
                    IssueedBillRooms.Add(SelectedUnIssueBillRoom);
                }

                //清空未发卡列表
                UnIssueBillRooms.RemoveWhere(b => b.RoomName == SelectedUnIssueBillRoom.RoomName);
            }

            var total = UnIssueBillRooms.Sum(b => b.MakeCardCount ?? 0) + IssueedBillRooms.Sum(b => b.MakeCardCount ?? 0);
            IssueProgress = total == 0 ? 0 : IssueedBillRooms.Sum(b => b.MakeCardCount ?? 0) * 1.0 / total * 100;

            if (UnIssueBillRooms.Count == 0)
            {
                CloseView();
            }
            else
            {
                SelectedUnIssueBillRoom = UnIssueBillRooms.FirstOrDefault();
            }
        }
        finally
        {
            // Both the loading indicator and Semaphore are released on every exit from the try,
            // including the early returns.
            loading?.Dispose();
            Semaphore.Release();
        }
    }


    /// <summary>
    /// Sets the kill flag and polls the loop task every 200 ms; the counter rises by 100 per check
    /// and breaks once past 5000, so the wait gives up after 50 delays, about 10 seconds, and the
    /// window is closed on the UI thread either way. A null _makeCardTask fails the pattern and
    /// skips the wait. Errors at each step are logged and not rethrown.
    /// </summary>
    [RelayCommand]
    private async Task CloseView()
    {
        try
        {
            try
            {
                _killMakeCardTask = true;
                int i = 0;
                while (_makeCardTask is { IsCompleted: false })
                {
                    i += 100;
                    if (i > 5000)
                    {
                        break;
                    }

                    await Task.Delay(200);
                }
            }
            catch (Exception e)
            {
                Log.Logger.Error("IsCompleted:" + e);
            }

            try
            {
                View?.Dispatcher.Invoke(() => { View?.Close(); });
            }
            catch (Exception e)
            {
                Log.Logger.Error("InvokeClose:" + e);
            }
        }
        catch (Exception e)
        {
            Log.Logger.Error("CloseView:" + e);
        }
    }
}
