/*
 * Drives batch issuing of backup cards for a list of rooms, moving each room from the pending list
 * to the issued list once its card is written and recorded. Loaded starts MakeCardTask as a
 * background loop that polls every 250 ms. The loop reads the card state in the shared clientVar
 * and uses clientVar.IsMakingCard as a busy flag, which DeleteUnIssueRoom also respects. For each
 * new card it fetches a replace number from the server, writes the card through
 * MakeBackupCardService, then posts a MakeCardRecord. CloseView stops the loop through
 * _killMakeCardTask, waits a bounded time for it to finish, then closes the window.
 */
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using CommunityToolkit.Mvvm.Input;
using System.Net.Http;
using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos;
using System.Collections.ObjectModel;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using CommunityToolkit.Mvvm.ComponentModel;
using WinWpf.Shared.ViewModels.Base;
using Furion.Localization;
using System.Windows;
using ObdaNo.Domain.Shared;
using WinWpf.Shared.Controls;
using System.Windows.Threading;
using ObdaNo.Domain.Model.Entities;
using Infrastructure.Shared.Models;
using Z.ExtensionMethods.VB;
using System.Text.Json;
using Infrastructure.Shared.Extensions;
using WinWpf.Shared.Extensions;
using Furion;
using Serilog;

namespace ObdaNo.Shared.ViewModels.RoomSetting.RoomInfos;

public partial class RoomBackupCardViewModel : ObdaNo.Shared.ViewModels.Base.ViewModelBase
{
    private HttpClient httpClient;
    private MakeBackupCardService makeBackupCardService;
    private ObdaNo.Domain.Shared.ClientVar clientVar;

    /// <summary>
    /// Rooms still waiting for a card; the loop always works on the first entry.
    /// </summary>
    [ObservableProperty] private ObservableCollection<RoomInfosDto> unIssueRoomlList = new ObservableCollection<RoomInfosDto>();

    [ObservableProperty] private ObservableCollection<RoomInfosDto> issueedRoomlList = new ObservableCollection<RoomInfosDto>();

    /// <summary>
    /// 是否允许紧急开锁
    /// </summary>
    [ObservableProperty] private bool canOpenDbLock = true;

    /// <summary>
    /// 是否启用双向开锁
    /// </summary>
    [ObservableProperty] private bool isChanelMode;

    /// <summary>
    /// 是否取代旧卡
    /// </summary>
    [ObservableProperty] private bool isReplaceOld = true;

    [ObservableProperty] private string? issueHint;

    [ObservableProperty] private double issueProgress;

    /// <summary>
    /// Codes of cards written in this session, so a card left on the reader is not written twice.
    /// </summary>
    public List<string> IssuedCardList { get; set; }

    public RoomBackupCardViewModel(HttpClient httpClient, MakeBackupCardService makeBackupCardService, ObdaNo.Domain.Shared.ClientVar clientVar)
    {
        this.httpClient = httpClient;
        this.makeBackupCardService = makeBackupCardService;
        this.clientVar = clientVar;
        IssuedCardList = new List<string>();
    }

    /// <summary>
    /// 加载完成事件
    /// </summary>
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        IssueProgress = 0;
        // The pending list must hold at least one room here, since First throws on an empty list.
        IssueHint = $"{L.Text["准备制{0}房后备卡，请放卡!", UnIssueRoomlList.First().rn]}";
        // StartNew with an async delegate returns a Task<Task>; awaiting it yields the inner loop
        // task, which is what CloseView polls, and this method returns once the loop reaches its
        // first await.
        _makeCardTask = await Task.Factory.StartNew(MakeCardTask);
    }

    Task? _makeCardTask;
    /// <summary>
    /// Set only by CloseView; the loop checks it at the top of each pass, so a pass already running
    /// finishes first.
    /// </summary>
    bool _killMakeCardTask;

    /// <summary>
    /// 制卡任务,每250毫秒检测一次
    /// </summary>
    public async Task MakeCardTask()
    {
        try
        {
            while (true)
            {
                if (_killMakeCardTask) break;

                if (UnIssueRoomlList.Count == 0)
                {
                    clientVar.IsMakingCard = false;
                    CloseView();
                    return;
                }

                // Another operation holds the busy flag, so this pass only waits.
                if (clientVar.IsMakingCard.GetValueOrDefault())
                {
                    IssueHint = L.Text["正在制卡，请稍候..."];
                    await Task.Delay(250);
                    continue;
                }

                // CurrCardCode is only read by this class; an empty value means no card to write
                // yet.
                if (clientVar.CurrCardCode.IsNullOrEmpty())
                {
                    IssueHint = $"{L.Text["准备制{0}房后备卡， 请放卡!", UnIssueRoomlList.First().rn]}";
                    await Task.Delay(250);
                    continue;
                }

                if (clientVar.CurrCardCode.IsNotNullOrEmpty())
                {
                    // A card whose type code is 0 is refused and the loop keeps waiting for
                    // another card.
                    if (clientVar.CurrCardTypeCode == 0)
                    {
                        IssueHint = L.Text["系统不允许对授权卡操作"];
                        await Task.Delay(250);
                        continue;
                    }
                }

                if (IssuedCardList.Contains(clientVar.CurrCardCode!))
                {
                    IssueHint = L.Text["当前卡已制卡成功，请换卡"];
                    await Task.Delay(250);
                    continue;
                }


                // Every failure path below clears the busy flag before continuing, and the finally
                // block clears it on exit.
                clientVar.IsMakingCard = true;
                IssueHint = L.Text["正在制卡，请稍候..."];

                var roomInfo = UnIssueRoomlList.First();

                // The request carries card type code 19, the replace-old choice and the room name;
                // the returned byte is written to the card and the record.
                var replaceNoDto = new GetReplaceNoDto(19, IsReplaceOld, roomInfo.rn);
                var rt1 = await httpClient.PostJsonAsync<GetReplaceNoDto, byte>("/Api/KeyCardReplaceNo/GetReplaceNo", replaceNoDto);
                if (!rt1.Succeeded)
                {
                    clientVar.IsMakingCard = false;
                    IssueHint = rt1.Errors;
                    await Task.Delay(250);
                    continue;
                }

                var replaceNo = rt1.Data;

                var inDate = DateTime.Now;
                // The out date is 32767 days ahead, the largest value a short holds.
                var outDate = DateTime.Now.AddDays(short.MaxValue);

                var rt = await makeBackupCardService.MakeBackupCard(roomInfo.ln!, inDate, outDate, CanOpenDbLock, IsChanelMode, replaceNo, View);
                if (rt.Status == ResultStatus.Fail)
                {
                    clientVar.IsMakingCard = false;
                    IssueHint = rt.Message.TranslateErrorX();
                    await Task.Delay(250);
                    continue;
                }

                // The record reuses the same inDate, outDate and replaceNo that were written to
                // the card.
                MakeCardRecord makeCardRecord = new()
                {
                    CardCode = rt.Data!,
                    CardTypeCode = 19,
                    CardType = "BACKUP_CARD",

                    UserID = clientVar.UserId,
                    UserName = clientVar.UserName,
                    IDCode = clientVar.UserId,
                    IDType = "Others",
                    Operator = clientVar.UserId,

                    BuildingCode = roomInfo.bc,
                    LayerList = roomInfo.lc,
                    RoomCode = roomInfo.rc,
                    SubRoomCode = roomInfo.sr,
                    RoomName = roomInfo.rn,

                    LockNoList = roomInfo.ln,
                    AreaList = roomInfo.a1.ToString(),
                    LockType = roomInfo.lt,

                    CanOpenDBLock = CanOpenDbLock,
                    ChanelMode = IsChanelMode,
                    ReplaceNo = replaceNo,
                    CheckInDate = inDate,
                    CheckOutDate = outDate,
                    Remark = string.Empty,
                };

                var rt2 = await httpClient.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeBackupCard", makeCardRecord);
                if (!rt2.Succeeded)
                {
                    clientVar.IsMakingCard = false;
                    IssueHint = rt2.Errors;
                    await Task.Delay(250);
                    continue;
                }

                IssueHint = L.Text["制卡成功，请换卡"];
                // Stores the code returned by the card writer, which the check against
                // CurrCardCode above compares with.
                IssuedCardList.Add(rt.Data!);
                RemoveItemFromLeftToRight(roomInfo);
                var ttt = UnIssueRoomlList.Count + IssueedRoomlList.Count;
                // With 2 issued and 3 pending the progress is 2 / 5 * 100 = 40; an empty total
                // gives 0 instead of dividing by zero.
                IssueProgress = ttt == 0 ? 0 : IssueedRoomlList.Count / (double)ttt * 100;
                clientVar.IsMakingCard = false;

                // When the last room is done the window closes, and CloseView's wait ends once
                // this loop has returned.
                if (UnIssueRoomlList.Count == 0)
                {
                    IssueHint = L.Text["已完成批量发卡操作"];
                    await Task.Delay(250);
                    CloseView();
                    return;
                }

                await Task.Delay(250);
            }
        }
        catch (Exception ex)
        {
            IssueHint = ex.Message;
        }
        finally
        {
            clientVar.IsMakingCard = false;
        }
    }

    /// <summary>
    /// 从待发卡列表中移动到已发卡列表
    /// </summary>
    private void RemoveItemFromLeftToRight(RoomInfosDto item)
    {
        // The lists are bound to the view, and this loop runs off the UI thread, so the move is
        // done on the view's dispatcher.
        View.Dispatcher.Invoke(() =>
        {
            UnIssueRoomlList.Remove(item);
            IssueedRoomlList.Add(item);
        });
    }

    /// <summary>
    /// 从待发卡列表中移除
    /// </summary>
    [RelayCommand]
    private void DeleteUnIssueRoom(string roomName)
    {
        // Rooms cannot be removed while a card is being made, so the loop's current room stays in
        // the list.
        if (clientVar.IsMakingCard.GetValueOrDefault()) return;

        UnIssueRoomlList.RemoveWhere(r => r.rn == roomName);
        var ttt = UnIssueRoomlList.Count + IssueedRoomlList.Count;
        // Removing rooms raises the progress share; e.g. 1 issued and 3 pending gives 25, and
        // after deleting 2 it becomes 1 / 2 * 100 = 50.
        IssueProgress = ttt == 0 ? 0 : IssueedRoomlList.Count / (double)ttt * 100;

        if (UnIssueRoomlList.Count == 0)
        {
            CloseView();
        }
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    [RelayCommand]
    private async void CloseView()
    {
        try
        {
            try
            {
                // Tells the loop to stop at its next pass before the window is closed.
                _killMakeCardTask = true;

                int totalTime = 0; // 总时间

                // The counter grows by 100 for each 200 ms wait, and the wait gives up once it
                // passes 5000, after 51 passes, if the loop has not finished.
                while (_makeCardTask != null && !_makeCardTask.IsCompleted)
                {
                    totalTime += 100;
                    if (totalTime > 5000)
                    {
                        break;
                    }
                    await Task.Delay(200);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"IsCompleted:{ex}");
            }

            try
            {
                // Close runs on the dispatcher because CloseView is also called from the
                // background loop.
                View?.Dispatcher.Invoke(() =>
                {
                    View?.Close();
                });
            }
            catch (Exception ex)
            {
                Log.Error($"InvokeClose:{ex}");
            }
        }
        catch (Exception ex)
        {
            Log.Error($"CloseView:{ex}");
        }
    }
}
