/*
 * Drives batch writing of install cards for a list of rooms, moving each room from the pending
 * list to the issued list once its card is written and recorded on the server. Loaded starts
 * MakeCardTask on a pool thread, and that loop polls the shared _clientVar card state every 250
 * ms. For each new card it writes the first pending room, posts a record, and updates the hint and
 * progress. The IsMakingCard flag in _clientVar is shared with other code and blocks deletion
 * while a card is being written. CloseView stops the loop through _killMakeCardTask and waits for
 * it before closing the window.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using Serilog;
using WinWpf.Shared.Extensions;
using Application.Contracts.Dtos;
using System.Threading.Tasks;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.RoomSetting.RoomInfos
{
    public partial class RoomInstallCardViewModel : ViewModelBase
    {
        private readonly HttpClient _httpClient;
        private readonly MakeInstallCardService _makeInstallCardService;
        private readonly ClientVar _clientVar;

        /// <summary>
        /// Rooms still waiting for a card; the loop always takes the first one.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<RoomInfosDto> _unIssueRoomlList;

        [ObservableProperty]
        private ObservableCollection<RoomInfosDto> _issueedRoomlList;

        [ObservableProperty]
        private string _issueHint;

        /// <summary>
        /// Percentage from 0 to 100 of rooms issued out of all rooms still listed.
        /// </summary>
        [ObservableProperty]
        private double _issueProgress;

        /// <summary>
        /// Card codes written in this session, used to refuse writing the same physical card twice.
        /// </summary>
        public List<string> IssuedCardList { get; set; }

        public int IssuedCardCount { get { return IssuedCardList.Count; } }

        /// <summary>
        /// The loop task itself, which CloseView polls for completion.
        /// </summary>
        private Task _makeCardTask;

        /// <summary>
        /// Checked at the top of every loop pass, so the loop stops within one 250 ms wait after it
        /// is set.
        /// </summary>
        private bool _killMakeCardTask;

        public RoomInstallCardViewModel(HttpClient httpClient, MakeInstallCardService makeInstallCardService, ClientVar clientVar)
        {
            _httpClient = httpClient;
            _makeInstallCardService = makeInstallCardService;
            _clientVar = clientVar;

            _unIssueRoomlList = [];
            _issueedRoomlList = [];

            IssuedCardList = [];
        }

        public override async Task Loaded(object sender, RoutedEventArgs e)
        {
            IssueProgress = 0;
            // Falls back to an empty room name when no room is pending.
            IssueHint = L.Text["准备制{0}房安装卡， 请放卡!", UnIssueRoomlList.FirstOrDefault()?.rn ?? ""];
            // StartNew over an async method yields a Task<Task>; awaiting it returns the inner
            // loop task as soon as the loop reaches its first await, so Loaded does not block on
            // the whole batch.
            _makeCardTask = await Task.Factory.StartNew(MakeCardTask);
        }

        public async Task MakeCardTask()
        {
            while (true)
            {
                if (_killMakeCardTask)
                {
                    break;
                }

                // While another writer holds the shared flag, this loop only waits.
                if (_clientVar.IsMakingCard == true)
                {
                    await Task.Delay(250);
                    continue;
                }

                if (_clientVar.CurrCardCode.IsNullOrEmpty())
                {
                    IssueHint = L.Text["准备制{0}房安装卡， 请放卡!", UnIssueRoomlList.First().rn];
                    await Task.Delay(250);
                    continue;
                }

                // A card type code of 0 is refused even though a card is present.
                if (_clientVar.CurrCardCode.IsNotNullOrEmpty() && _clientVar.CurrCardTypeCode == 0)
                {
                    IssueHint = L.Text["系统不允许对授权卡操作"];
                    await Task.Delay(250);
                    continue;
                }

                //判断卡是否已经制卡过
                if (IssuedCardList.Contains(_clientVar.CurrCardCode))
                {
                    IssueHint = L.Text["当前卡已制卡成功，请换卡"];
                    await Task.Delay(250);
                    continue;
                }

                // The flag is set before the write, and every path below clears it again before
                // continuing or finishing.
                _clientVar.IsMakingCard = true;
                IssueHint = L.Text["正在制卡，请稍候..."];
                var roomInfo = UnIssueRoomlList.First();

                var iBuilding = roomInfo.bc.ToInt();
                var iLayer = roomInfo.lc.ToInt();
                var roomCode = roomInfo.rc;
                var lockNo = roomInfo.ln;
                var area1 = roomInfo.a1 ?? 0;
                var lockType = roomInfo.lt!.Value;
                var isChanelMode = roomInfo.ic ?? false;

                var result = await _makeInstallCardService.MakeCard(iBuilding, iLayer, lockNo, area1, lockType, isChanelMode, View);
                // A status of 0 leaves the same room first in the list, so the next pass retries
                // it on whatever card is then present.
                if (result.Status == 0)
                {
                    _clientVar.IsMakingCard = false;
                    await Task.Delay(250);
                    continue;
                }

                //成功后,把当前代制卡信息压入数据库
                var roomCardMap = new MakeCardRecord()
                {
                    CardCode = result.Data,
                    BuildingCode = iBuilding.PadLeft(3, '0'),
                    LayerList = iLayer.PadLeft(3, '0'),
                    RoomCode = roomCode,
                    SubRoomCode = roomInfo.sr,
                    RoomName = roomInfo.rn,
                    LockNoList = lockNo,
                    AreaList = area1.ToString(),
                    LockType = lockType,
                    ChanelMode = isChanelMode,
                    Remark = string.Empty,
                    CardTypeCode = 6,
                    CardType = "INSTALL_CARD",
                    UserID = _clientVar.UserId,
                    UserName = _clientVar.UserName,
                    IDCode = _clientVar.UserId,
                    IDType = "Others",
                    Operator = _clientVar.UserId,
                };

                // The card is already written at this point, but the room only moves to the issued
                // list if the server accepts the record.
                var resultDto = await _httpClient.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeInstallCard", roomCardMap);
                if (!resultDto.Succeeded)
                {
                    IssueHint = resultDto.Errors;
                    _clientVar.IsMakingCard = false;
                    await Task.Delay(250);
                    continue;
                }

                _clientVar.IsMakingCard = false;
                IssueHint = L.Text["制卡成功，请换卡"];
                IssuedCardList.Add(result.Data);

                // 从左侧列表移动到右侧列表
                RemoveItemFromLeftToRight(roomInfo);
                // Example: with 3 rooms issued and 2 still pending, the progress is 3 / (2 + 3) *
                // 100 = 60.
                IssueProgress = IssueedRoomlList.Count * 1.0 / (UnIssueRoomlList.Count + IssueedRoomlList.Count) * 100;

                if (UnIssueRoomlList.Count == 0)
                {
                    IssueHint = L.Text["已完成批量发卡操作"];
                    // CloseView is not awaited; its first check still sees this task running, its
                    // 100 ms delay lets the break below end the loop, and its next check finds the
                    // task completed.
                    CloseView();
                    break;
                }

                await Task.Delay(250);
            }
        }

        //房间从左侧列表移动到右侧列表
        private void RemoveItemFromLeftToRight(RoomInfosDto item)
        {
            if (item is null)
            {
                return;
            }

            // The loop runs on a pool thread, so the bound collections are changed through the
            // view's dispatcher.
            View.Dispatcher.Invoke(() =>
            {
                UnIssueRoomlList.Remove(item);
                IssueedRoomlList.Add(item);
            });
        }


        [RelayCommand]
        private void DeleteUnIssueRoom(string roomName)
        {
            // Deletion is ignored while a card is being written, so the room the loop took first
            // cannot vanish mid-write.
            if (_clientVar.IsMakingCard == true)
            {
                return;
            }

            // Removes every pending room with that name, not just the first match.
            UnIssueRoomlList.RemoveWhere(r => r.rn == roomName);
            if (UnIssueRoomlList.Count == 0)
            {
                CloseView();
                return;
            }

            // Example: with 2 rooms issued and 2 left after the delete, the progress becomes 50.
            IssueProgress = IssueedRoomlList.Count * 1.0 / (UnIssueRoomlList.Count + IssueedRoomlList.Count) * 100;
        }

        [RelayCommand]
        private async void CloseView()
        {
            // Tells the loop to stop at its next pass.
            _killMakeCardTask = true;

            try
            {
                int closeViewWaitTime = 0;
                while (true)
                {
                    if (_makeCardTask == null || _makeCardTask.IsCompleted)
                    {
                        break;
                    }

                    // The counter grows by 100 per check and the wait gives up once it passes
                    // 5000, so the view closes after about five seconds even if the loop is still
                    // stuck in a write.
                    closeViewWaitTime = closeViewWaitTime + 100;
                    if (closeViewWaitTime > 5000)
                    {
                        break;
                    }

                    await Task.Delay(100);
                }
            }
            catch (System.Exception ex)
            {
                Log.Logger.Error("IsCompleted:" + ex);
            }

            try
            {
                View.Dispatcher.Invoke(() =>
                {
                    View.Close();
                });
            }
            catch (System.Exception ex)
            {
                Log.Logger.Error("Close:" + ex);
            }

        }
    }
}
