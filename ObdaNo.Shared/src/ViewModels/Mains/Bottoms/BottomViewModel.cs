/*
 * Backs a bottom status bar showing the current time, the user id and name, and whether the card
 * issuer is connected. Loaded reads the system config and subscribes NowAction to the
 * CountNowTimeJob tick. It then copies user data and the reader state from the shared ClientVar
 * and starts USB monitoring. Each USB event runs UsbArrivalRemove, which detects the card issuer
 * and the hand-held device again, writes the results into ClientVar, updates the icons, queues
 * snackbar notices on state changes and broadcasts ReaderChangeMessage. Closed unsubscribes the
 * tick and disposes the USB service.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Jobs;
using ObdaNo.Shared.Messages;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.Mains;
using ObdaNo.Shared.Views.Mains.Tops;
using Furion.Localization;
using Infrastructure.Shared.Models;
using Infrastructure.Shared.UsbMonitorShare;
using LockSDK.Service;
using MaterialDesignThemes.Wpf;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using WinWpf.Shared.Controls.Dialogs.Enums;
using WinWpf.Shared.Services;

namespace ObdaNo.Shared.ViewModels.Mains.Bottoms
{
    public partial class BottomViewModel : UserControlViewModelBase
    {
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="systemConfigService"></param>
        /// <param name="clientVar"></param>
        /// <param name="mf0SimDllService"></param>
        /// <param name="usbDeviceService"></param>
        /// <param name="countNowTimeJob"></param>
        /// <param name="checkRewriterService"></param>
        /// <param name="snackbarMessageQueue"></param>
        public BottomViewModel(SystemConfigService systemConfigService
            , ClientVar clientVar
            , Mf0SimDllService mf0SimDllService
            , UsbDeviceService usbDeviceService
            , CountNowTimeJob countNowTimeJob
            , CheckRewriterService checkRewriterService
            , ISnackbarMessageQueue snackbarMessageQueue)
        {
            this.systemConfigService = systemConfigService;
            this.clientVar = clientVar;
            this.mf0SimDllService = mf0SimDllService;
            this.usbDeviceService = usbDeviceService;
            this.countNowTimeJob = countNowTimeJob;
            this.checkRewriterService = checkRewriterService;
            this.snackbarMessageQueue = snackbarMessageQueue;
            // Only the disconnected icon is set here; ConnectedVisibility keeps the enum default,
            // Visible, until Loaded sets both icons as a pair.
            DisConnectedVisibility = Visibility.Collapsed;
            ReaderStatusToolTip = "Loading";
            // Gives the clock a value before the first CountNowTimeJob tick arrives.
            Now = DateTime.Now;
        }
        #endregion

        #region 事件
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public override async Task Loaded(object sender, EventArgs e)
        {
            SystemConfig = await systemConfigService.GetConfigAsync();
            // Paired with the unsubscribe in Closed; without it the job would keep calling
            // NowAction on a closed view model.
            countNowTimeJob.NowAction += NowAction;
            UserId = clientVar.UserId;
            UserName = clientVar.UserName;
            //监听USB
            if (clientVar.ReaderConnected == true)
            {
                // The initial icons come from ClientVar as it stands; no detection runs here, only
                // later on USB events.
                ConnectedVisibility = Visibility.Visible;
                DisConnectedVisibility = Visibility.Collapsed;
                ReaderStatusToolTip = L.Text["发卡器已连接"];
            }
            else
            {
                ConnectedVisibility = Visibility.Collapsed;
                DisConnectedVisibility = Visibility.Visible;
                ReaderStatusToolTip = L.Text["发卡器未连接"];
            }
            // The same handler serves arrival and removal, so either kind of event triggers the
            // full detection pass rather than acting on the device that changed.
            usbDeviceService.StartMonitor(View.ParentView!, UsbArrivalRemove, UsbArrivalRemove);
            await base.Loaded(sender, e);
        }
        /// <summary>
        /// 关闭，清理工作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public override Task Closed(object sender, EventArgs e)
        {
            countNowTimeJob.NowAction -= NowAction;
            // Disposes the USB service along with this view model, so monitoring ends with the
            // view.
            usbDeviceService.Dispose();
            return base.Closed(sender, e);
        }
        /// <summary>
        /// True while a detection pass runs; USB events arriving meanwhile return at once and are
        /// dropped, not queued.
        /// </summary>
        bool _isEnter;
        /// <summary>
        /// Previous states, kept only to decide whether a connect or disconnect notice is due.
        /// </summary>
        bool? _lastReaderConnected;
        bool? _lastHandSimConnected;
        async ValueTask UsbArrivalRemove(UsbEventDeviceInterfaceArgs e)
        {
            try
            {
                if (_isEnter)
                {
                    return;
                }
                _isEnter = true;
                // Events raised during this 3 second wait hit the _isEnter check and are dropped,
                // so a burst of notifications yields one detection pass.
                await Task.Delay(3000);
                //发卡器
                _lastReaderConnected = clientVar.ReaderConnected;
                (ReaderType? readerType, READER_INFO? ssRederInfo) = await checkRewriterService.ConnetReader();
                // No reader type found means no card issuer, so consuming and remote issuing are
                // switched off together with the connected flag.
                if (readerType == null)
                {
                    clientVar.ReaderConnected = false;
                    clientVar.EnableConsume = false;
                    clientVar.EnableRemoteIssue = false;
                }
                else
                {
                    // Polls every 10 seconds until CheckReader succeeds, detecting the reader again
                    // between polls; when no reader type is found any more, the reader counts as
                    // disconnected and polling stops. While a reader type is still found this never
                    // times out, so _isEnter stays true and later USB events are ignored.
                    while (true)
                    {
                        if (await checkRewriterService.CheckReader())
                        {
                            break;
                        }
                        await Task.Delay(10000);
                        (readerType, ssRederInfo) = await checkRewriterService.ConnetReader();
                        if (readerType == null)
                        {
                            clientVar.ReaderConnected = false;
                            clientVar.EnableConsume = false;
                            clientVar.EnableRemoteIssue = false;
                            break;
                        }
                    }
                }
                // Refreshes the icons and tooltip from the final ClientVar state, as Loaded does.
                if (clientVar.ReaderConnected == true)
                {
                    ConnectedVisibility = Visibility.Visible;
                    DisConnectedVisibility = Visibility.Collapsed;
                    ReaderStatusToolTip = L.Text["发卡器已连接"];
                }
                else
                {
                    ConnectedVisibility = Visibility.Collapsed;
                    DisConnectedVisibility = Visibility.Visible;
                    ReaderStatusToolTip = L.Text["发卡器未连接"];
                }
                //提示 
                if (_lastReaderConnected != true)
                {
                    // Notices fire only on a change of state: from not-true to true gives the
                    // connected text, and from true to anything else gives the disconnected text.
                    // For example, previous null and now true shows the connected notice; true and
                    // true shows nothing.
                    if (clientVar.ReaderConnected == true)
                    {
                        snackbarMessageQueue!.Enqueue(L.Text["发卡器已连接"], true);
                    }
                }
                if (_lastReaderConnected == true)
                {
                    if (clientVar.ReaderConnected != true)
                    {
                        snackbarMessageQueue!.Enqueue(L.Text["发卡器已断开连接"], true);
                    }
                }
                //手持机
                _lastHandSimConnected = clientVar.HandSimConnected;
                // The hand-held device is probed on every pass, whatever device raised the event;
                // the Data of the result becomes the new HandSimConnected.
                Result<bool> isok = await mf0SimDllService.SIM_ConfigInterface(1);
                clientVar.HandSimConnected = isok.Data;
                //提示   
                if (_lastHandSimConnected != true)
                {
                    if (clientVar.HandSimConnected == true)
                    {
                        snackbarMessageQueue!.Enqueue(L.Text["手持机已连接"], true);
                    }
                }
                // The disconnect notice for the hand-held device needs the new state to be exactly
                // false.
                if (_lastHandSimConnected == true)
                {
                    if (clientVar.HandSimConnected == false)
                    {
                        snackbarMessageQueue!.Enqueue(L.Text["手持机已断开连接"], true);
                    }
                }
                // Sent after ClientVar is updated so receivers read the new state; it is sent on
                // every completed pass, even when nothing changed.
                WeakReferenceMessenger.Default.Send(ReaderChangeMessage.Default);
                _isEnter = false;
            }
            catch (Exception ex)
            {
                // Clearing the flag here keeps a failed pass from blocking all later USB events;
                // on failure no ReaderChangeMessage is sent.
                _isEnter = false;
                snackbarMessageQueue!.Enqueue(ex.Message, true);
            }
        }
        #endregion

        #region 属性

        /// <summary>
        /// Filled once in Loaded from SystemConfigService.
        /// </summary>
        [ObservableProperty]
        SystemConfig systemConfig;
        /// <summary>
        /// 已连接
        /// </summary>
        [ObservableProperty]
        System.Windows.Visibility connectedVisibility;
        /// <summary>
        /// 未连接
        /// </summary>
        [ObservableProperty]
        System.Windows.Visibility disConnectedVisibility;
        /// <summary>
        /// 发卡器状态
        /// </summary>
        [ObservableProperty]
        string readerStatusToolTip;
        /// <summary>
        /// 用户Id
        /// </summary>
        [ObservableProperty]
        string userId;
        /// <summary>
        /// 用户姓名
        /// </summary>
        [ObservableProperty]
        string userName;
        #endregion

        #region 属性
        /// <summary>
        /// 定时
        /// </summary>
        /// <param name="now"></param>
        void NowAction(DateTime now)
        {
            // Called by CountNowTimeJob on each tick; setting Now raises change notification for
            // the clock binding.
            Now = now;
        }
        /// <summary>
        /// 时间
        /// </summary>
        [ObservableProperty]
        DateTime now;
        #endregion
        #region 参数
        /// <summary>
        /// Services assigned once in the constructor and shared by Loaded, Closed and the USB
        /// handler.
        /// </summary>
        SystemConfigService systemConfigService;
        ClientVar clientVar;
        Mf0SimDllService mf0SimDllService;
        UsbDeviceService usbDeviceService;
        CountNowTimeJob countNowTimeJob;
        CheckRewriterService checkRewriterService;
        ISnackbarMessageQueue snackbarMessageQueue;
        #endregion
    }
}
