/*
 * Runs a long-lived polling loop that, every 300 ms, checks the reader and hand-held simulator
 * connection flags in the shared ClientVar, reads the card on the reader and updates the
 * current-card fields there. RunLoopTask starts the loop once, and KillLoopTask sets a stop flag
 * and waits until the loop clears _loopTask. On each pass WatchCardInfo calls ReadCardInfo and
 * compares the new card with the last one. When the card has changed, it copies it into the
 * last-card fields and asks CardInfoMonitorViewModel to refresh. The loop pauses while a card is
 * being made or read, and errors are logged and shown without ending it.
 */
using ObdaNo.Shared.ViewModels.Mains.CardInfoMonitors;
using Furion.DependencyInjection;
using Infrastructure.Shared;
using Infrastructure.Shared.MessageBoxs;
using Infrastructure.Shared.Models;
using LockSDK.Service;
using Serilog;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.Services;

/// <summary>
/// 界面监听服务，一直运行
/// </summary>
public class MonitorService : ISingleton
{
    private ReaderService _readerService;
    private ClientVar _clientVar;

    public MonitorService(ReaderService readerService, ClientVar clientVar)
    {
        this._readerService = readerService;
        this._clientVar = clientVar;
    }

    /// <summary>
    /// Holds the running loop and also marks that it is running; LoopTask sets it back to null when
    /// it stops.
    /// </summary>
    private Task _loopTask;
    /// <summary>
    /// The stop flag, read by LoopTask at the start of each pass.
    /// </summary>
    private bool _killLoopTask = false;

    /// <summary>
    /// 启动任务，Fire and forget
    /// </summary>
    public async Task RunLoopTask()
    {
        if (_loopTask == null)
        {
            // StartNew with an async method yields a Task<Task>, so awaiting it gives the inner
            // loop task. That task is stored here, and later calls do nothing while it is set.
            _loopTask = await Task.Factory.StartNew(LoopTask, TaskCreationOptions.LongRunning);
        }
    }

    /// <summary>
    /// 等待任务结束
    /// </summary>
    /// <returns></returns>
    public async Task KillLoopTask()
    {
        _killLoopTask = true;

        // Polls every 300 ms until LoopTask notices the flag and sets _loopTask to null. If no
        // loop was started, it returns at once.
        while (true)
        {
            if (_loopTask == null)
                break;

            await Task.Delay(300);
            continue;
        }
    }

    private async Task LoopTask()
    {
        while (true)
        {
            try
            {
                //如果线程被取消，则直接结束循环
                if (_killLoopTask)
                {
                    // Clearing _loopTask is the signal that KillLoopTask waits for.
                    _loopTask = null;
                    return;
                }

                _clientVar.CheckLanguageIsChange();

                //如果正在制卡或者正在读卡，则暂不做其他操作
                if (_clientVar.IsMakingCard == true || _clientVar.IsReadingCard == true)
                {
                    await Task.Delay(300);
                    continue;
                }

                if (_clientVar?.ReaderConnected == true && _clientVar?.HandSimConnected == true)
                {
                    await WatchCardInfo();

                    //如果卡号为空则显示手持模拟控制按钮
                    if (_clientVar.CurrCardCode.IsNullOrWhiteSpace())
                    {
                        // With both devices connected but no card read, the simulator controls are
                        // shown in place of card details.
                        CardInfoMonitorViewModel.Instance?.ShowHandSimCtrlButtons();
                    }
                }
                else if (_clientVar?.ReaderConnected == true)
                {
                    await WatchCardInfo();
                }
                else if (_clientVar?.HandSimConnected == true)
                {
                    CardInfoMonitorViewModel.Instance?.ShowHandSimCtrlButtons();
                }
                else
                {
                    CardInfoMonitorViewModel.Instance?.ShowReaderNotConnect();

                    // With neither device connected, the current card is cleared, but the
                    // last-card fields keep their values.
                    _clientVar.CurrCardInfo = null;
                    _clientVar.CurrCardCode = null;
                    _clientVar.CurrCardTypeCode = null;
                }

                await Task.Delay(300);
            }
            catch (Exception ex)
            {
                // Errors are reported, and the loop goes on to its next pass.
                Log.Error(ex.ToString());
                MessageBoxNativeX.ShowError(ex.Message);
            }
        }

    }

    /// <summary>
    /// 监控卡信息变化
    /// </summary>
    private async ValueTask WatchCardInfo()
    {
        ReadCardInfo();

        // The view is notified when a card is placed with no last card, or when both the last and
        // current card are present and differ in refresh count, number, type, building, floor or
        // room list. Removing a card returns here with no notification.
        if (_clientVar is null || (
            _clientVar.LastCardInfo == null && _clientVar.CurrCardInfo == null)
            || (_clientVar.LastCardInfo != null && _clientVar.CurrCardInfo == null)
            || (_clientVar.LastCardInfo != null
            && _clientVar.LastCardInfo.Value.iRefreshCnt == _clientVar.CurrCardInfo.Value.iRefreshCnt
            && _clientVar.LastCardInfo.Value.CardNo == _clientVar.CurrCardInfo.Value.CardNo
            && _clientVar.LastCardInfo.Value.CardType == _clientVar.CurrCardInfo.Value.CardType
            && _clientVar.LastCardInfo.Value.BuildingList == _clientVar.CurrCardInfo.Value.BuildingList
            && _clientVar.LastCardInfo.Value.FloorList == _clientVar.CurrCardInfo.Value.FloorList
            && _clientVar.LastCardInfo.Value.RoomList == _clientVar.CurrCardInfo.Value.RoomList))
        {
            return;
        }

        // Storing the card here gives the next pass its comparison point. LastCardInfo is not
        // cleared on removal, so putting the same unchanged card back raises no notification.
        _clientVar.LastCardCode = _clientVar.CurrCardCode;
        _clientVar.LastCardInfo = _clientVar.CurrCardInfo;

        if (CardInfoMonitorViewModel.Instance is not null)
        {
            await CardInfoMonitorViewModel.Instance.OnCardChange();
        }
    }

    /// <summary>
    /// 读卡信息
    /// </summary>
    private void ReadCardInfo()
    {
        try
        {
            _clientVar.IsReadingCard = true;   //标记正在读卡
            var cardInfo = _readerService.LS_GetCardInformationX(1720210858);
            // A null result means no card, so all three current-card fields are cleared and
            // WatchCardInfo sees the card as gone.
            if (cardInfo == null)
            {
                _clientVar.CurrCardInfo = null;
                _clientVar.CurrCardCode = null;
                _clientVar.CurrCardTypeCode = null;
                return;
            }

            _clientVar.CurrCardInfo = cardInfo.Value;
            _clientVar.CurrCardCode = cardInfo.Value.CardNo;

            // A room card with no usable room or start time is reported with the blank type code,
            // while CurrCardInfo still keeps its real CardType.
            if (IsEmptyGuestCard(cardInfo.Value))
            {
                _clientVar.CurrCardTypeCode = (Int32)EnumCardType.空白;
            }
            else
            {
                _clientVar.CurrCardTypeCode = cardInfo.Value.CardType;
            }
        }
        catch (Exception ex)
        {
            // A failed read is treated the same as no card on the reader.
            _clientVar.CurrCardInfo = null;
            _clientVar.CurrCardCode = null;
            _clientVar.CurrCardTypeCode = null;
            Log.Error(ex.ToString());
            MessageBoxNativeX.ShowError(ex.Message);
        }
        finally
        {
            // Because this runs in finally, the flag is cleared on every exit path, including the
            // early return and exceptions.
            _clientVar.IsReadingCard = false;   //标记读卡结束
        }
    }

    private Boolean IsEmptyGuestCard(CARD_INFO cardInfo)
    {
        // For example, a room card whose RoomList is "000.12", or whose SDateTime is "2000-00-00
        // 00:00:00", counts as empty. A card of any other type never does.
        return cardInfo.CardType == (Int32)EnumCardType.房卡 && //房卡
            (
                (cardInfo.RoomList.IsNullOrEmpty()) ||
                cardInfo.RoomList.StartsWith("000.", StringComparison.OrdinalIgnoreCase) ||
                (cardInfo.SDateTime.IsNullOrWhiteSpace() || cardInfo.SDateTime == "2000-00-00 00:00:00")
            );
    }

}
