/*
 * Checks the card reader before the app uses it. It connects through ReaderService, validates the
 * authorization key and the reader's registration, and records the results in the shared
 * ClientVar. ConnetReader reloads SystemConfig and refreshes the ClientVar reader fields, and
 * CheckConnectStatus and CheckAuthorKey call it first, so they see the current port, key and
 * reader. CheckReader chains the connection, key and registration checks, then queries which
 * modules the reader enables; a failed key or registration check opens a dialog and retries by
 * calling itself again. PreparedIssue guards each card operation, and a ReaderChangeMessage
 * subscription re-queries the enabled modules when the reader changes.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Extensions;
using ObdaNo.Shared.Messages;
using ObdaNo.Shared.Views.SysManagement;
using Furion.DependencyInjection;
using Furion.Localization;
using Infrastructure.Shared.MessageBoxs;
using Infrastructure.Shared.Models;
using LockSDK.Api.Models;
using LockSDK.Service;
using Microsoft.Extensions.DependencyInjection;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using WinWpf.Shared.Views.Base;
using WinWpf.Base.Shared.Helpers;

namespace ObdaNo.Shared.Services
{
    /// <summary>
    /// Marked with Furion's ISingleton, so one instance is shared; apart from SystemConfig, its
    /// results are kept in ClientVar rather than in this class.
    /// </summary>
    public class CheckRewriterService : ISingleton
    {
        /// <summary>
        /// Shared client state: this class writes the reader connected flag, type, info, author
        /// key, connect count and enabled modules there.
        /// </summary>
        private readonly ClientVar _clientVar;
        private readonly HttpClient _httpClient;
        private readonly SystemConfigService _systemConfigService;
        private readonly ReaderService _readerService;

        public CheckRewriterService(ClientVar clientVar, HttpClient httpClient, SystemConfigService systemConfigService, ReaderService readerService)
        {
            _clientVar = clientVar;
            _httpClient = httpClient;
            _systemConfigService = systemConfigService;
            _readerService = readerService;

            // The messenger holds this recipient weakly, and each ReaderChangeMessage re-runs
            // GetReaderEnableModule through HandleReaderChange.
            WeakReferenceMessenger.Default.Register<ReaderChangeMessage>(this, HandleReaderChange);//发卡机更改消息
        }

        /// <summary>
        /// Loaded by ConnetReader; GetReaderEnableModule reads it without loading it, so a connect
        /// must have happened first.
        /// </summary>
        public SystemConfig SystemConfig { get; set; }

        /// <summary>
        /// 连接发卡机
        /// </summary>
        /// <returns></returns>
        public async Task<(ReaderType? readerType, READER_INFO? readerInfo)> ConnetReader()
        {
            // Reloading the config on every connect picks up a changed comm port or author key,
            // and it also overwrites the AuthorKey held in ClientVar with the stored one.
            SystemConfig = await _systemConfigService.GetConfigAsync();
            _clientVar.AuthorKey = SystemConfig.System_AuthorKey;
            var res = await _readerService.ConnetReader(SystemConfig.DeviceCommPort);
            // Connected only means the reader reported a type; ReaderInfo can still be null, which
            // is why callers check all three fields.
            _clientVar.ReaderConnected = res.Data.readerType.HasValue;
            _clientVar.ReaderType = res.Data.readerType;
            _clientVar.ReaderInfo = res.Data.readerInfo;
            return res.Data;
        }

        /// <summary>
        /// 检测连接 0弹窗提示 1连接成功 -1连接失败取消连接
        /// </summary>
        /// <returns></returns>
        public async Task<int> CheckConnectStatus()
        {
            // Loops until the reader connects or the user declines the retry prompt; confirming
            // the prompt reconnects. It returns 1 when connected, -1 when MustUseReader is set and
            // the user declines, and 0 when the reader is optional and the user declines, because
            // the break falls through to the final return.
            while (true)
            {
                await ConnetReader();
                if (_clientVar.ReaderConnected == false || _clientVar.ReaderType == null || _clientVar.ReaderInfo == null)
                {
                    if (SystemConfig.MustUseReader == true)
                    {
                        if (MessageBoxX.ShowConfirm(L.Text["请插上发卡机"]))
                            continue;
                        return -1;
                    }
                    else
                    {
                        if (MessageBoxX.ShowConfirm(L.Text["请插上发卡机"]))
                            continue;
                        else
                            break;
                    }
                }
                else
                {
                    _clientVar.ReaderConnected = true;
                    // Counts successful checks only; failed rounds never increment it.
                    _clientVar.ConnectTimes++;
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// 检测授权码
        /// </summary>
        /// <returns></returns>
        public async Task<bool> CheckAuthorKey()
        {
            //授权前读卡器必须要有非法卡
            await ConnetReader();
            if (_clientVar.ReaderType == null || _clientVar.ReaderInfo == null)
                return false;
            // There are two key formats. New readers need a 10-character key whose Left(8) matches
            // the client code read from the reader, plus a successful TPN_Configuration. Old
            // readers need a 16-character key accepted by LS_SystemInitialization.
            if (_clientVar.ReaderInfo.Value.IsNewRegisterX())///新授权方式
            {
                //目标授权方式不一致
                var readerClientInfo = await _readerService.LSN_GetClientInfo(39896u);
                // Because || short-circuits, TPN_Configuration runs only when the length and
                // client-code checks all pass; any failure opens the authorization dialog with its
                // tip.
                if (_clientVar.AuthorKey.IsNullOrEmpty() || _clientVar.AuthorKey.Length != 10 || (!readerClientInfo.Data.HasValue || readerClientInfo.Data.Value.ClientCode.IsNullOrEmpty() || readerClientInfo.Data.Value.ClientCode != _clientVar.AuthorKey.Left(8)) ||
                    (await _readerService.TPN_Configuration(_clientVar.ReaderType, 0)).Status == 0)
                {
                    return await OpenAuthorizationCardView();
                }
                // Substring(4, 4) takes the characters at indexes 4 to 7, so a key "ABCD3357XY"
                // yields "3357". Only when this and the end of the reader's client code both match
                // is the user offered a switch, and declining keeps the current authorization and
                // returns true.
                if (readerClientInfo.Data.Value.ClientCode.Right(4) == "3357" && _clientVar.AuthorKey.Substring(4, 4) == "3357" &&
                    MessageBoxX.ShowConfirm(L.Text["当前系统使用样锁授权卡授权,是否要更换非样锁授权卡授权?"]))
                {
                    return await OpenAuthorizationCardView(false);
                }
            }
            else//老授权方式
            {
                if (_clientVar.AuthorKey.IsNullOrEmpty() || _clientVar.AuthorKey.Length != 16 ||
                    (await _readerService.LS_SystemInitialization(_clientVar.AuthorKey, "YOUR_SYSTEM_KEY")).Status == 0)
                {
                    return await OpenAuthorizationCardView();
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false without a dialog unless the reader is connected. After an accepted dialog
        /// it recurses into CheckAuthorKey, which reconnects and reads the key from the system
        /// config again, so the user can go round the dialog until the key passes or they cancel.
        /// </summary>
        private async Task<bool> OpenAuthorizationCardView(bool showTip = true)
        {
            if (await CheckConnectStatus() != 1)
                return false;
            _clientVar.AuthorKey = string.Empty;
            if (showTip)
                MessageBoxX.ShowInformation(L.Text["软件未授权，请放授权卡到发卡机，并在读授权窗口中授权"], null, 5000);
            var view = Ioc.Default.GetRequiredService<AuthorizationCardView>();
            view.Tag = "CheckAuthorKey";
            // Only an exact true result triggers the recheck; false or null ends with false.
            if (view.ShowDialog(null, false, null, 800, null, null, 600) == true)
            {
                if (await CheckAuthorKey())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 检查卡端授权
        /// </summary>
        /// <returns></returns>
        public async Task<bool> CheckRegStatus()
        {
            //读卡器检查授权
            var messageInfo = await _readerService.LSN_CheckRegister(0, 39896u);
            int remainingDays;
            // A non-zero Status means success and carries remainingDays. The expired-local error
            // code is treated as zero days, so it takes the re-registration path; any other
            // failure shows the translated error and stops.
            if (messageInfo.Status != 0)
                remainingDays = messageInfo.Data!.remainingDays;
            else if (messageInfo.ErrorCode == (int)ERROR_TYPE.ERR_AUTH_EXPIRED_LOCAL)///注册时限已过
                remainingDays = 0;
            else
            {
                MessageBoxX.ShowError(messageInfo.Message.TranslateErrorX());
                return false;
            }
            // Zero or fewer days opens the registration dialog; after it is accepted the check
            // runs again recursively, so true comes back only once the reader reports days left.
            if (remainingDays <= 0)
            {
                var view = Ioc.Default.GetRequiredService<RegCardReaderView>();
                view.Tag = "CheckRegStatus";
                if (view.ShowDialog(null, false, 768, null, null, null, 500) == true)
                {
                    if (await CheckRegStatus())//重新检查卡端授权
                        return true;
                }
                return false;
            }
            else if (remainingDays <= 15)///检测是不是工作日的工作时间,是的话输出提示信息
            {
                // For 1 to 15 days left, a reminder shows only Monday to Friday with Hour from 8
                // through 21, that is 08:00 to 21:59. For example, 10 days on a Wednesday at 21:30
                // shows it, while any time on Saturday does not; either way the method returns
                // true.
                var dayOfWeek = DateTime.Now.DayOfWeek;
                if (dayOfWeek != DayOfWeek.Saturday && dayOfWeek != DayOfWeek.Sunday)
                {
                    var hourOfTime = DateTime.Now.Hour;
                    if (hourOfTime >= 8 && hourOfTime <= 21)
                    {
                        MessageBoxX.ShowInformation(L.Text["发卡器剩余注册天数:{0}天", remainingDays], null, 5000);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 检查读卡器
        /// </summary>
        /// <returns></returns>
        public async Task<bool> CheckReader()
        {
            // 0 means the reader is optional and the user skipped connecting, so the remaining
            // checks are skipped and the caller proceeds; -1 blocks.
            var r = await CheckConnectStatus();
            if (r == -1)///不使用发卡器
                return false;
            else if (r == 0)///分离操作,不检查执行后序操作
                return true;

            // r is 1 here, which CheckConnectStatus returns only after checking that ReaderInfo is
            // non-null. New-registration readers check the key before the registration, and old
            // ones check them in the reverse order.
            if (_clientVar.ReaderInfo.Value.IsNewRegisterX())
            {
                if (!await CheckAuthorKey()) return false;
                if (!await CheckRegStatus()) return false;
            }
            else
            {
                if (!await CheckRegStatus()) return false;
                if (!await CheckAuthorKey()) return false;
            }

            //获取可用模式
            await GetReaderEnableModule();
            return true;
        }

        /// <summary>
        /// 获取发卡器可用模式
        /// </summary>
        /// <returns></returns>
        public async Task GetReaderEnableModule()
        {
            // Without a connected, identified reader, both flags become null rather than false.
            if (_clientVar.ReaderConnected == false || _clientVar.ReaderType == null || _clientVar.ReaderInfo == null)
            {
                _clientVar.EnableConsume = null;
                _clientVar.EnableRemoteIssue = null;
                return;
            }
            if (_clientVar.ReaderInfo.Value.IsNewRegisterX())
            {
                // Consumption is queried only in Whole run mode and is set to false otherwise; the
                // O-suffixed queries serve old-registration readers.
                _clientVar.EnableConsume = SystemConfig.AppRunMode == AppRunMode.Whole ? await _readerService.IsEnableConsume() : false;
                _clientVar.EnableRemoteIssue = await _readerService.IsEnableRemoteIssue();
            }
            else
            {
                _clientVar.EnableConsume = SystemConfig.AppRunMode == AppRunMode.Whole ? await _readerService.IsEnableConsumeO() : false;
                _clientVar.EnableRemoteIssue = await _readerService.IsEnableRemoteIssueO();
            }
        }

        /// <summary>
        /// 检查当前电脑是否授权
        /// </summary>
        /// <returns></returns>
        public async Task<bool> CheckLocalPcCanUse()
        {
            // Sends the reader serial and this machine's MAC address to /Api/Readers/Read; the PC
            // counts as allowed only when the call succeeds and returns a record.
            var readerSN = await _readerService.LS_GetReaderSn();
            var clientSN = Infrastructure.Shared.Helpers.ComputerUniqueHelper.GetMacAddress();
            var reader = new Domain.Model.Entities.Readers() { ReaderSN = readerSN.Data, ClientSN = clientSN };
            var result = await _httpClient.PostJsonAsync<Domain.Model.Entities.Readers, Domain.Model.Entities.Readers>("/Api/Readers/Read", reader);
            return result.Succeeded && result.Data.IsNotNull();
        }

        /// <summary>
        /// 发卡前的检查
        /// </summary>
        /// <returns></returns>
        public async Task<bool> PreparedIssue(UserControlViewBase ucview = null, WinWpf.Shared.Views.Base.ViewBase view = null)
        {
            // These helpers run UI work on the given control's dispatcher, then the window's, and
            // otherwise use a native message box or the application dispatcher. InvokeAsync yields
            // the inner Task, which the outer await then waits for.
            async Task showError(string err)
            {
                if (ucview != null)
                    await (await ucview.Dispatcher.InvokeAsync(() => ucview.ShowError(err, "Error")));
                else if (view != null)
                    await (await view.Dispatcher.InvokeAsync(() => view.ShowError(err, "Error")));
                else
                    MessageBoxNativeX.ShowError(err);
            }
            async Task<bool> checkRegStatus()
            {
                if (ucview != null)
                    return await (await ucview.Dispatcher.InvokeAsync(CheckRegStatus));
                else if (view != null)
                    return await (await view.Dispatcher.InvokeAsync(CheckRegStatus));
                else
                    return await (await System.Windows.Application.Current.Dispatcher.InvokeAsync(CheckRegStatus));
            }

            // The checks run in order: reader connected, current card not an authorization card,
            // card not lost, then a ROM read on the reader; the first failure shows its message
            // and returns false.
            if (_clientVar.ReaderConnected != true)
            {
                await showError(L.Text["请插上发卡机"]);
                return false;
            }
            if (_clientVar.CurrCardCode.IsNotNullOrEmpty() && _clientVar.CurrCardTypeCode == (int)ExtendEnum.CardTypeCode.AuthorCard)
            {
                await showError(L.Text["系统不允许对授权卡操作"]);
                return false;
            }

            if (_clientVar.CurrCardState == (int)EnumCardStates.LOST)
            {
                await showError(L.Text["当前卡已被挂失，如果要继续使用，请取消挂失该卡，否则在已挂失该卡的门锁上无法使用"]);
                return false;
            }
            var readRomRes = await _readerService.LS_ReadRom();
            if (readRomRes.Status == 0)
            {
                // An expired local registration is not a plain failure: the result comes from
                // re-running CheckRegStatus on the UI thread, which may open the registration
                // dialog.
                if (readRomRes.ErrorCode == ERROR_TYPE.ERR_AUTH_EXPIRED_LOCAL.ToInt())
                {
                    return await checkRegStatus();
                }
                else
                {
                    await showError(readRomRes.Message.TranslateErrorX());
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 处理读卡器变更
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="message"></param>
        private async void HandleReaderChange(object recipient, ReaderChangeMessage message)
        {
            // The handler is async void, so exceptions from GetReaderEnableModule are caught here
            // because there is no returned task to carry them.
            try
            {
                await GetReaderEnableModule();
            }
            catch (Exception ex)
            {
            }
        }
    }
}
