/*
 * Drives a window that takes guest cards back for the rooms of a bill. Loaded starts
 * ReturnCardTask on a worker thread. That loop polls the reader state held in ClientVar, checks
 * each card on the server, cancels it through the reader, records the return, moves counts from
 * UnReturnBillRooms to ReturnedBillRooms, and updates IssueHint and IssueProgress. The
 * DeleteUnReturnRoom and CheckOutNoCard commands drop rooms without reading cards. All three take
 * the one-slot Semaphore, and the commands back off while ClientVar.IsMakingCard is true.
 * CloseView stops the loop through a flag and then closes the window.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Application.Contracts.Dtos.MakeCardRecord;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using Furion.DataValidation;
using Furion.Localization;
using Infrastructure.Shared.Models;
using LockSDK.Service;
using System.Collections.ObjectModel;
using System.Net.Http.Json;
using System.Windows;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.BillInfos;

public partial class ReturnGuestCardViewModel : ViewModelBase
{
    private HttpClient _httpClient;
    /// <summary>
    /// One-slot gate shared by each loop pass and both commands, so only one of them reads or
    /// changes the room lists at a time.
    /// </summary>
    private SemaphoreSlim Semaphore { get; }
    private CheckRewriterService _checkRewriterService;
    private ReaderService _readerService;
    private ClientVar _clientVar;
    private SystemConfigService _systemConfigService;

    public SystemConfig SystemConfig { get; set; }

    [ObservableProperty] private string title = "Loading";
    [ObservableProperty] private bool checkOutNoCardIsEnabled = true;
    [ObservableProperty] private Visibility checkOutNoCardVisibility;
    [ObservableProperty] private string checkOutNoCardTitle = "Loading";
    public BillInfo BillInfo { get; set; }

    /// <summary>
    /// Rooms still owing cards. The loop ends and the view closes as soon as this is empty, so it
    /// has to be filled before Loaded starts the loop.
    /// </summary>
    [ObservableProperty] private ObservableCollection<BillRoomDto> unReturnBillRooms = new();
    [ObservableProperty] private BillRoomDto selectedUnReturnBillRoom;
    [ObservableProperty] private ObservableCollection<BillRoomDto> returnedBillRooms = new();

    [ObservableProperty] private string issueHint;
    [ObservableProperty] private double issueProgress;

    /// <summary>
    /// Codes of cards already returned in this window. The loop refuses any card whose code is
    /// here, so a card still lying on the reader after its return is not processed twice.
    /// </summary>
    public List<string> ReturnedCardList { get; set; }

    /// <summary>
    /// Set by CloseView. The loop reads it right after taking the semaphore and exits.
    /// </summary>
    private bool _killReturnCardTask;

    /// <summary>
    /// The loop's task, which CloseView polls to wait for the loop to end.
    /// </summary>
    private Task _returnCardTask;

    public ReturnGuestCardViewModel(HttpClient httpClient, CheckRewriterService checkRewriterService, ReaderService readerService, ClientVar clientVar, SystemConfigService systemConfigService)
    {
        _httpClient = httpClient;
        _checkRewriterService = checkRewriterService;
        _readerService = readerService;
        _clientVar = clientVar;
        _systemConfigService = systemConfigService;
        Semaphore = new SemaphoreSlim(1, 1);

        ReturnedCardList = new List<string>();
        IssueHint = "Loading";
    }


    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        SystemConfig = await _systemConfigService.GetConfigAsync();

        Title = L.Text["退宾客卡"];
        CheckOutNoCardTitle = L.Text["无卡退房"];
        IssueProgress = 0;
        IssueHint = L.Text["请放卡到发卡机上"];

        // StartNew with an async delegate gives a Task<Task>. Awaiting it yields the inner task,
        // so _returnCardTask tracks the whole loop, and Loaded returns once the loop first yields.
        _returnCardTask = await Task.Factory.StartNew(ReturnCardTask);
    }

    public async Task ReturnCardTask()
    {
        try
        {
            while (true)
                try
                {
                    await Semaphore.WaitAsync();
                    if (_killReturnCardTask)
                        break;

                    // Checked first in each pass, so the view closes once commands or returns have
                    // emptied the list.
                    if (UnReturnBillRooms.Count == 0)
                    {
                        _clientVar.IsMakingCard = false;

                        // Not awaited. CloseView sets the kill flag and keeps polling in the
                        // background until this loop has broken out and released the semaphore,
                        // then closes the window.
                        CloseView();
                        break;
                    }

                    // The card machine is busy elsewhere, so the loop waits and polls again
                    // without touching the card.
                    if (_clientVar.IsMakingCard == true)
                    {
                        IssueHint = L.Text["正在退卡，请稍等..."];
                        await Task.Delay(250);
                        continue;
                    }

                    if (_clientVar.CurrCardCode.IsNullOrEmpty())
                    {
                        IssueHint = L.Text["请放卡到发卡机上"];
                        await Task.Delay(500);
                        continue;
                    }

                    // Cards of type 授权卡 are rejected before the already-returned check, and other
                    // non-宾客卡 types after it, so the hint shown depends on this order.
                    if (_clientVar.CurrCardTypeCode == (int)CardTypeEnum.授权卡)
                    {
                        IssueHint = L.Text["系统不允许对授权卡操作"];
                        await Task.Delay(250);
                        continue;
                    }

                    if (ReturnedCardList.Contains(_clientVar.CurrCardCode))
                    {
                        IssueHint = L.Text["当前卡已回收，请换卡"];
                        await Task.Delay(250);
                        continue;
                    }

                    if (_clientVar.CurrCardTypeCode != (int)CardTypeEnum.宾客卡)
                    {
                        IssueHint = L.Text["当前卡为非宾客卡"];
                        await Task.Delay(250);
                        continue;
                    }

                    IssueHint = L.Text["正在检查当前卡信息，请稍候..."];
                    var cardInfoResult = await _httpClient.PostAsync<ObdaNo.Domain.Model.Dtos.CardStates.CardInfoDto>($"/Api/CardState/GetCardInfoByCardCode/{_clientVar.CurrCardCode}");
                    if (!cardInfoResult.Succeeded)
                    {
                        IssueHint = cardInfoResult.Errors;
                        await Task.Delay(1250);
                        continue;
                    }

                    var currentCardInfo = cardInfoResult.Data;
                    // The card must be tied to a room, have no return date and have State equal to
                    // 1. A null Data also lands here.
                    if (currentCardInfo?.RoomName == null || currentCardInfo.ReturnCardDate != null || currentCardInfo.State != 1)
                    {
                        IssueHint = L.Text["未找到当前卡信息或者当前卡已回收"];
                        await Task.Delay(1250);
                        continue;
                    }

                    // Matches by room name only. The card's room must still be among those owing
                    // cards.
                    SelectedUnReturnBillRoom = UnReturnBillRooms.FirstOrDefault(b => b.RoomName == currentCardInfo.RoomName);
                    if (SelectedUnReturnBillRoom == null)
                    {
                        IssueHint = L.Text["当前卡未在待退卡房间列表范围内"];
                        await Task.Delay(1250);
                        continue;
                    }

                    // Marks the machine busy until this return ends. Each failure path below
                    // resets it before continuing, and the outer finally resets it if an exception
                    // escapes.
                    _clientVar.IsMakingCard = true;

                    IssueHint = L.Text["正在回收卡，请稍候..."];
                    // When preparation fails, the loop retries at once without changing the hint
                    // or waiting.
                    var preparedIssueResult = await _checkRewriterService.PreparedIssue(null, View);
                    if (!preparedIssueResult)
                    {
                        _clientVar.IsMakingCard = false;
                        continue;
                    }

                    var cancelCardResult = await _readerService.LS_CancelCard();
                    // The reader's Status of 0 is treated as failure, and its message is
                    // translated into the hint.
                    if (cancelCardResult.Status == 0)
                    {
                        IssueHint = cancelCardResult.Message!.TranslateErrorX();
                        await Task.Delay(1250);
                        _clientVar.IsMakingCard = false;
                        continue;
                    }

                    // This code comes from the cancel call itself; it is what gets posted and
                    // remembered as returned.
                    var cardCode = cancelCardResult.Data!;

                    var dto = new ReturnCardDto
                    {
                        CardCode = cardCode,
                        CardState = (byte)WriteCardHandleStateEnum.回收,
                        IsCardOperate = true,
                        ChangeValidTime = false,
                        SetUserStateLeaved = true,
                        UpdateUserState = true
                    };
                    // If the server rejects the return, the room counts and ReturnedCardList stay
                    // as they were and the hint shows the errors.
                    var makeCardDoneResult = await _httpClient.PostJsonAsync<ReturnCardDto, int>($"/Api/MakeCardRecord/ReturnCard", dto);
                    if (!makeCardDoneResult.Succeeded)
                    {
                        IssueHint = makeCardDoneResult.Errors;
                        await Task.Delay(1250);
                        _clientVar.IsMakingCard = false;
                        continue;
                    }

                    IssueHint = L.Text["回收卡成功，请换卡"];

                    ReturnedCardList.Add(cardCode);
                    RemoveItemFromLeftToRight(SelectedUnReturnBillRoom);

                    // Progress is returned cards divided by remaining plus returned cards.
                    // Example: one unreturned room with RemainCardCount 2 and one returned room
                    // with ReturnCardCount 1 give a total of 3 and progress 1/3*100 ≈ 33.3. A
                    // total of 0 yields 0 instead of a division by zero.
                    var totalRemainCardNum = UnReturnBillRooms.Sum(b => b.RemainCardCount ?? 0) + ReturnedBillRooms.Sum(b => b.ReturnCardCount ?? 0);
                    IssueProgress = totalRemainCardNum == 0 ? 0 : ReturnedBillRooms.Sum(b => b.ReturnCardCount ?? 0) * 1.0 / totalRemainCardNum * 100;

                    _clientVar.IsMakingCard = false;

                    if (UnReturnBillRooms.Count == 0)
                    {
                        IssueHint = L.Text["已完成回收卡任务"];
                        await Task.Delay(250);

                        CloseView();
                        break;
                    }
                    else
                        await Task.Delay(250);
                }
                finally
                {
                    // Releasing before the short delay leaves a gap in which a waiting command can
                    // take the semaphore before the next pass.
                    Semaphore.Release();
                    await Task.Delay(50);
                }


            return;
        }
        catch (Exception ex)
        {
            // Any exception ends the loop for good. It is logged and its message shown as the
            // hint, and the window stays open.
            Serilog.Log.Error(ex.ToString());

            IssueHint = ex.Message;

            return;
        }
        finally
        {
            _clientVar.IsMakingCard = false;
        }
    }

    /// <summary>
    /// Counts one returned card for the room, on the dispatcher because both collections are bound
    /// to the view and the loop runs on a worker thread. Example: with MakeCardCount 2 and no
    /// returns yet, the first call sets ReturnCardCount 1 and RemainCardCount 1. The second sets 2
    /// and 0, and the room leaves UnReturnBillRooms. The room is added to ReturnedBillRooms once,
    /// matched by name.
    /// </summary>
    private void RemoveItemFromLeftToRight(BillRoomDto selectedUnReturnBillRoom)
    {
        View.Dispatcher.Invoke(() =>
        {
            if (selectedUnReturnBillRoom == null)
                return;

            if (ReturnedBillRooms.All(b => b.RoomName != selectedUnReturnBillRoom.RoomName))
                ReturnedBillRooms.Add(selectedUnReturnBillRoom);

            selectedUnReturnBillRoom.ReturnCardCount ??= 0;
            selectedUnReturnBillRoom.ReturnCardCount = (selectedUnReturnBillRoom.ReturnCardCount ?? -1) + 1;

            selectedUnReturnBillRoom.RemainCardCount = (selectedUnReturnBillRoom.MakeCardCount ?? 0) - (selectedUnReturnBillRoom.ReturnCardCount ?? 0);
            if (selectedUnReturnBillRoom.RemainCardCount == 0)
                UnReturnBillRooms.RemoveWhere(r => r.RoomName == selectedUnReturnBillRoom.RoomName);
        });
    }

    /// <summary>
    /// Drops a room by name without returning its cards, so its RemainCardCount no longer counts
    /// toward the progress total. Ignored while a card return is running. If the list becomes empty
    /// the window closes; otherwise the first room becomes selected.
    /// </summary>
    [RelayCommand]
    private async Task DeleteUnReturnRoom(string roomName)
    {
        try
        {
            await Semaphore.WaitAsync();
            if (_clientVar.IsMakingCard == true)
                return;

            UnReturnBillRooms.RemoveWhere(r => r.RoomName == roomName);

            var totalRemainCardNum = UnReturnBillRooms.Sum(b => b.RemainCardCount ?? 0) + ReturnedBillRooms.Sum(b => b.ReturnCardCount ?? 0);
            IssueProgress = totalRemainCardNum == 0 ? 0 : ReturnedBillRooms.Sum(b => b.ReturnCardCount ?? 0) * 1.0 / totalRemainCardNum * 100;

            if (UnReturnBillRooms.Count == 0)
            {
                CloseView();
                return;
            }

            SelectedUnReturnBillRoom = UnReturnBillRooms.FirstOrDefault();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message, "Error");
        }
        finally
        {
            Semaphore.Release();
        }
    }

    /// <summary>
    /// Asks the server to check out the selected room, or the first room when none is selected,
    /// without cards. On success the room moves to ReturnedBillRooms whatever its remaining count,
    /// so only its ReturnCardCount stays in the total. Example: with room A remaining 2 and no
    /// returns, and room B with 1 returned, checking out A leaves a total of 1 and progress 100.
    /// </summary>
    [RelayCommand]
    private async Task CheckOutNoCard()
    {
        try
        {
            await Semaphore.WaitAsync();
            if (_clientVar.IsMakingCard == true)
                return;

            // The loading indicator is disposed when the method leaves, on every path.
            using var loading = View.ShowLoading();

            SelectedUnReturnBillRoom ??= UnReturnBillRooms.FirstOrDefault();
            if (SelectedUnReturnBillRoom == null)
            {
                await View.ShowError(L.Text["请选择无卡退房的房间"], "Error");
                return;
            }

            var checkOutWithOutCardResult = await _httpClient.PostJsonAsync<BillRoomDto, bool>("/Api/MakeCardRecord/CheckOutBillRoomWithOutCard", SelectedUnReturnBillRoom);
            if (!checkOutWithOutCardResult.Succeeded)
            {
                await View.ShowError(checkOutWithOutCardResult.Errors, "Error");
                return;
            }

            if (SelectedUnReturnBillRoom != null)
            {
                if (ReturnedBillRooms.All(b => b.RoomName != SelectedUnReturnBillRoom.RoomName))
                    ReturnedBillRooms.Add(SelectedUnReturnBillRoom);

                UnReturnBillRooms.RemoveWhere(b => b.RoomName == SelectedUnReturnBillRoom.RoomName);
            }

            var totalRemainCardNum = UnReturnBillRooms.Sum(b => b.RemainCardCount ?? 0) + ReturnedBillRooms.Sum(b => b.ReturnCardCount ?? 0);
            IssueProgress = totalRemainCardNum == 0 ? 0 : ReturnedBillRooms.Sum(b => b.ReturnCardCount ?? 0) * 1.0 / totalRemainCardNum * 100;

            if (UnReturnBillRooms.Count == 0)
            {
                CloseView();
                return;
            }

            SelectedUnReturnBillRoom = UnReturnBillRooms.FirstOrDefault();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message, "Error");
        }
        finally
        {
            Semaphore.Release();
        }
    }

    /// <summary>
    /// Sets the kill flag, then waits for the loop's task in 200 ms steps. i grows by 100 each
    /// step, and the wait gives up once it passes 5000, after 50 delays or about 10 seconds. The
    /// window closes either way.
    /// </summary>
    [RelayCommand]
    private async Task CloseView()
    {
        try
        {
            try
            {
                _killReturnCardTask = true;

                var i = 0;
                while (_returnCardTask != null && !_returnCardTask.IsCompleted)
                {
                    i = i + 100;
                    if (i > 5000)
                        break;

                    await Task.Delay(200);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Logger.Error("IsCompleted:" + ex);
            }

            try
            {
                // Runs on the dispatcher because this can be reached from the loop's worker
                // thread.
                View?.Dispatcher.Invoke(() => { View?.Close(); });
            }
            catch (Exception ex)
            {
                Serilog.Log.Logger.Error("InvokeClose:" + ex);
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Logger.Error("CloseView:" + ex);
        }
    }
}
