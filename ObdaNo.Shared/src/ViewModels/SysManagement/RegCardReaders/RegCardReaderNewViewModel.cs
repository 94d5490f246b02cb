/*
 * Drives card-reader registration in two modes: online, where an application goes to a cloud
 * service and a background loop shows its progress, and offline, where a request code is shown as
 * text and QR image and a 288-character register code is written back to the reader. Loaded picks
 * the mode by probing whether the cloud server can be reached. The online commands and the polling
 * loop share the registration record held by _onlineRegisterService. _killCheckOnlineRegisterTask
 * stops the loop. When the view was opened with the tag "CheckRegStatus", a successful
 * registration closes it with DialogResult true.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Messages;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.SysManagement.RegCardReaders;
using Furion.Localization;
using Furion.UnifyResult;
using Furion.Utils;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Models;
using LockSDK.Api.Models;
using LockSDK.Service;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using Application.Contracts;
using static System.Net.WebRequestMethods;
using Action = System.Action;
using Convert = System.Convert;
using IDataObject = System.Windows.IDataObject;
using ListView = System.Windows.Controls.ListView;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using SelectionChangedEventHandler = System.Windows.Controls.SelectionChangedEventHandler;
using Size = System.Drawing.Size;
using Point = System.Windows.Point;
using Visibility = System.Windows.Visibility;
using Media = System.Windows.Media;
using DragEventHandler = System.Windows.DragEventHandler;
using DragDropEffects = System.Windows.DragDropEffects;
using LanguageHelperExtension = WinWpf.Shared.Extensions.LanguageHelperExtension;
using System.Text.Json;
using ObdaNo.Shared.Services;
using ObdaNo.Application.Contracts.Dtos;
using Z.ExtensionMethods.VB;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;

namespace ObdaNo.Shared.ViewModels.SysManagement.RegCardReaders
{

    public partial class RegCardReaderNewViewModel : UserControlViewModelBase
    {
        private readonly SystemConfigService _systemConfigService;
        private readonly ReaderService _readerService;
        private readonly HttpClient _httpClient;
        private readonly ClientVar _clientVar;
        private readonly ObdanoCloudServices _obdanoCloudServices;
        /// <summary>
        /// These services are injected through the constructor; _onlineRegisterService holds the
        /// registration record that the polling loop reads and that OnlineRegister and
        /// CancelOnlineRegister write.
        /// </summary>
        private readonly OnlineRegisterService _onlineRegisterService;

        /// <summary>
        /// Copied from the view's Tag in Loaded. The value "CheckRegStatus" makes a successful
        /// registration close the dialog with DialogResult true, and makes Close ask for
        /// confirmation in offline mode.
        /// </summary>
        private string _caller;


        /// <summary>
        /// Both mode panels, the remaining-days line and the waiting and cancel indicators start
        /// hidden, and Loaded later reveals one panel. OfflineRegisterCodes starts empty so the
        /// duplicate check in OfflineRegisterCanExecute works before any code is applied.
        /// </summary>
        public RegCardReaderNewViewModel( SystemConfigService systemConfigService, ReaderService readerService, HttpClient httpClient,ClientVar clientVar, ObdanoCloudServices obdanoCloudServices, OnlineRegisterService onlineRegisterService)
        {
            _systemConfigService = systemConfigService;
            _readerService = readerService;
            _httpClient = httpClient;
            _clientVar = clientVar;
            _obdanoCloudServices = obdanoCloudServices;
            _onlineRegisterService = onlineRegisterService;
            OnlineVisibility = Visibility.Collapsed;
            OfflineVisibility = Visibility.Collapsed;
            RegDayVisibility = Visibility.Collapsed;
            OnlineRegLog = "Loading";
            OnlineWaitingVisibility = Visibility.Collapsed;
            CancelOnlineRegisterVisibility = Visibility.Collapsed;
            OfflineRegisterCodes = new List<string>();
        }

        /// <summary>
        /// Filled by Loaded. OnlineRegister and GenOfflineRequestCode read the company name from
        /// it, so those commands assume Loaded has already run.
        /// </summary>
        [ObservableProperty]
        private SystemConfig _systemConfig;

        /// <summary>
        /// Runs each time the view loads and chooses the registration mode. The loading indicator
        /// is disposed when the method ends.
        /// </summary>
        public override async Task Loaded(object sender, EventArgs e)
        {
            using var loading = View.ShowLoading("Loading");
            _caller = View.Tag?.ToString();
            // Registration is guarded by IsRegistered, so repeated loads do not register this
            // recipient twice.
            if (!WeakReferenceMessenger.Default.IsRegistered<RegReaderSuccessMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<RegReaderSuccessMessage>(this, HandleRegReaderSuccess);
            }

            SystemConfig = await _systemConfigService.GetConfigAsync();
            OnlineRegLog = L.Text["未申请注册"];
            // If the server is reachable, the online panel is shown and the polling loop starts
            // unless one is already running. Otherwise the offline panel is shown, any running
            // loop is told to stop, and a request code is generated at once.
            if (await _obdanoCloudServices.CanAccessObdanoCloudServer())
            {
                OnlineVisibility = Visibility.Visible;
                OfflineVisibility = Visibility.Collapsed;
                _killCheckOnlineRegisterTask = false;
                if (_checkOnlineRegisterTask == null)
                {
                    // StartNew with an async delegate yields a Task<Task>. Awaiting it returns
                    // once the loop reaches its first await, and the stored value is the inner
                    // task that runs the loop. The loop clears this field when it exits, so a
                    // later Loaded can start a new one.
                    _checkOnlineRegisterTask = await Task.Factory.StartNew(CheckOnlineRegisterTask);
                }
            }
            else
            {
                OnlineVisibility = Visibility.Collapsed;
                OfflineVisibility = Visibility.Visible;
                _killCheckOnlineRegisterTask = true;
                await GenOfflineRequestCode();
            }

        }

        /// <summary>
        /// Messenger callback for RegReaderSuccessMessage that acts only when the view was opened
        /// from "CheckRegStatus". DialogResult is set through the view's Dispatcher so the
        /// assignment runs on the UI thread.
        /// </summary>
        private void HandleRegReaderSuccess(object recipient, RegReaderSuccessMessage message)
        {
            if (_caller == "CheckRegStatus")
            {
                try
                {
                    View.Dispatcher.Invoke(() =>
                    {
                        View.DialogResult = true;
                        return true;
                    });

                }
                catch (Exception e)
                {

                }

            }
        }

        /// <summary>
        /// The polling loop checks this flag only at the top of each pass, so it can finish a
        /// pending delay before it exits.
        /// </summary>
        public override Task Closed(object sender, EventArgs e)
        {
            _killCheckOnlineRegisterTask = true;
            return base.Closed(sender, e);
        }

        [ObservableProperty]
        private Visibility _onlineVisibility;

        [ObservableProperty]
        private Visibility _offlineVisibility;

        [ObservableProperty]
        private string _regDay;

        [ObservableProperty]
        private Visibility _regDayVisibility;

        /// <summary>
        /// Works as a show/hide switch. Hiding returns without touching the reader, while showing
        /// fetches a fresh remaining-days value through GetRegDay each time.
        /// </summary>
        [RelayCommand]
        public async Task ToggleRegDay()
        {
            if (RegDayVisibility == Visibility.Collapsed)
            {
                RegDayVisibility = Visibility.Visible;
            }
            else
            {
                RegDayVisibility = Visibility.Collapsed;
                return;
            }

            await GetRegDay();
        }

        /// <summary>
        /// Queries the reader's registration status. A Status of 0 counts as failure, and the
        /// translated error message takes the place of the day count; any other status appends
        /// regInfo.Data.remainingDays to the label.
        /// </summary>
        private async Task GetRegDay()
        {
            var regInfo = await _readerService.LSN_CheckRegister(0x1, 39896);
            if (regInfo.Status == 0)
            {
                RegDay = L.Text["剩余注册天数:"] + LanguageHelperExtension.TranslateErrorX(regInfo.Message);
                return;
            }

            RegDay = L.Text["剩余注册天数:"] + regInfo.Data.remainingDays;
        }

        /// <summary>
        /// One-way switch from online to offline mode that does nothing if the online panel is
        /// already hidden. The loop is stopped before the request code is generated so it no longer
        /// updates the online panel.
        /// </summary>
        [RelayCommand]
        public async Task ToggleToOffline()
        {
            if (OnlineVisibility == Visibility.Collapsed)
            {
                return;
            }

            OnlineVisibility = Visibility.Collapsed;
            OfflineVisibility = Visibility.Visible;
            _killCheckOnlineRegisterTask = true;

            await GenOfflineRequestCode();
        }

        [ObservableProperty]
        private string _onlineRegLog;

        [ObservableProperty]
        private Visibility _onlineWaitingVisibility;

        /// <summary>
        /// The polling loop sets this from the record state, and OnlineRegister clears it once an
        /// application has been submitted.
        /// </summary>
        [ObservableProperty]
        private bool _onlineRegisterIsEnabled;

        /// <summary>
        /// Submits an online registration application. It needs a connected reader with known
        /// ReaderInfo, a non-empty company name and the user's confirmation of that name. The steps
        /// run in order: the reader builds a request code, the cloud service receives it, the API
        /// stores a SystemRegister record, _onlineRegisterService gets the record, and the company
        /// name is saved. Any failing step shows an error and skips the steps after it.
        /// </summary>
        [RelayCommand]
        public async Task OnlineRegister()
        {
            // ReaderConnected is nullable, and GetValueOrDefault makes null count as not
            // connected.
            if (!_clientVar.ReaderConnected.GetValueOrDefault() || !_clientVar.ReaderInfo.HasValue)
            {
                await View.ShowError(L.Text["发卡器未连接"], "Error");
                return;
            }

            if (SystemConfig.System_CompanyName.IsNullOrEmpty())
            {
                await View.ShowError(L.Text["申请单位名称不能为空"], "Error");
                return;
            }

            if (
                    await View.ShowConfirm(L.Text["请确认申请单位名称是否正确?"], "Question") == DialogResult.Yes)
            {
                var apiResult = await _httpClient.PostAsync<string>("/Api/Employees/GetAdminPassword");
                // The admin password comes encrypted from the API and is decrypted by the reader
                // service, with a null payload passed as an empty string.
                var adminpwd = (await _readerService.DecStringNew(apiResult.Data ?? "")).Data;
                // Only the first 15 characters are kept, so a 20-character password is cut to 15
                // and a 10-character one is unchanged.
                adminpwd = adminpwd.Length > 15 ? adminpwd.Left(15) : adminpwd;

                // The time since the Unix epoch in UTC. Convert.ToUInt32 rounds the fractional
                // seconds to a whole number.
                var diffSec = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                // Text fields become byte arrays padded with zeros to fixed widths: name 64,
                // version 16, contact and phone 16, remarks 32, disk serial 8. The computer name
                // stays a string cut to 15 characters, and the contact name is left empty here.
                var regReq = new GET_REQUEST
                {
                    hotelName = SystemConfig.System_CompanyName.ToByteArray().PadRight(64, 0),
                    hotelSwVer = Assembly.GetEntryAssembly()!.GetName()!.Version!.ToString().ToByteArray().PadRight(16, 0),
                    contactName = "".ToByteArray().PadRight(16, 0),
                    phoneNo = "".ToByteArray().PadRight(16, 0),
                    remarks = "".ToByteArray().PadRight(32, 0),
                    computerName = SystemInformation.ComputerName.Length > 15
                        ? SystemInformation.ComputerName.Left(15)
                        : SystemInformation.ComputerName,
                    diskSn = "".ToByteArray().PadRight(8, 0),
                    hotelSwAdminPassword = adminpwd,
                    utcTime = Convert.ToUInt32(diffSec.TotalSeconds),
                    operateType = 0,
                    operatePara = 0
                };

                // The same constant 39896 is passed to every reader call in this class. A Status
                // of 0 means failure; otherwise ret.Data holds the request code, which is sent to
                // the cloud and stored as ApplicationCode.
                var ret = await _readerService.LSN_GetRequestCode(regReq, 39896);
                if (ret.Status == 0)
                {
                    await View.ShowError(L.Text["获取申请码失败"] + "(" + LanguageHelperExtension.TranslateErrorX(ret.Message) + ")",
                        "Error");
                    return;
                }
                
                var apires = await _obdanoCloudServices.ApplicationReg(ret.Data);
                if (!apires.Succeeded)
                {
                    await View.ShowError(L.Text["申请注册失败"]+apires.Data?.reason,
                        "Error");
                    return;
                }

                // A successful response without a primaryId is still rejected, because
                // CancelOnlineRegister later uses the primaryId to identify this application.
                if (apires.Data.data.primaryId.IsNullOrEmpty())
                {
                    await View.ShowError(L.Text["申请制作失败"] + $"({apires.Data?.resultCode})",
                        "Error");
                    return;
                }  
                
                //插入数据库
                var registerRecord = new SystemRegister()
                {
                    ReaderSn = _clientVar.ReaderInfo.Value.readerSn.ToHexString(),
                    RegisterType = 0,
                    ApplicationCode = ret.Data,
                    PrimaryId = apires.Data.data.primaryId,
                    CreateUser = _clientVar.UserId,
                    CreateTime = DateTime.Now
                };
                var resultEntity = await _httpClient.PostJsonAsync<SystemRegister,int>("/Api/SystemRegister/Create", registerRecord);
                if (!resultEntity.Succeeded)
                {
                    await View.ShowError(resultEntity.Errors, "Error");
                    return;
                }
                
                // The new record gets the id returned by the API and is then handed to
                // _onlineRegisterService. RegisterState is not set here, so the polling loop
                // treats the record through its null case, the waiting state.
                registerRecord.Id = resultEntity.Data;
                _onlineRegisterService.LastRegCardReaderRecord = registerRecord;
                _onlineRegisterService.HasNewRegCardReaderRecord = true;

                var sysvarDefine = new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "CompanyName",
                    VarValue = SystemConfig.System_CompanyName,
                    Remark = "register update"
                };
                // The company name is stored as the System/CompanyName variable only after an
                // application has been recorded.
                await _httpClient.PostJsonAsync<SysVarDefine,int>("/Api/SysVarDefine/UpdateX", sysvarDefine);
                
                // These updates match the loop's waiting state, so the panel changes at once
                // instead of on the loop's next pass.
                OnlineRegisterIsEnabled = false;
                OnlineRegLog = L.Text["已经向锁企推送注册申请，正在等待锁企审批注册申请..."];
                OnlineWaitingVisibility = Visibility.Visible;
                CancelOnlineRegisterVisibility = Visibility.Visible;
            }
        }

        [ObservableProperty]
        private Visibility _cancelOnlineRegisterVisibility;

        /// <summary>
        /// Asks the cloud service to cancel the last submitted application. The user must answer
        /// Yes and type exactly 888; anything else returns without a message. The registerState
        /// returned by the service decides the text and what is written to the shared record, and
        /// values not listed change nothing in it.
        /// </summary>
        [RelayCommand]
        public async Task CancelOnlineRegister()
        {
            var inputBox = new InputBox()
            {
                Title = L.Text["是否确定要取消注册?"],
                Prompt = L.Text["取消注册后，需要再次申请注册，请谨慎操作！如需继续，请在下面输入888"],
                PlaceHolder = "888",
            };
            if (await View.ShowContent(inputBox) != DialogResult.Yes)
            {
                return;
            }

            if (inputBox.Input != "888")
            {
                return;
            }

            if (_onlineRegisterService.LastRegCardReaderRecord == null)
            {
                await View.ShowError(L.Text["注册记录不存在"], "Error");
                return;
            }

            var result = await _obdanoCloudServices.CancelRegiter(_onlineRegisterService.LastRegCardReaderRecord.PrimaryId);
            // A call that succeeds but returns no data counts as failure. The message shown is
            // result.Errors, or the service's reason when Errors is null.
            if (!result.Succeeded || result.Data.data.IsNull())
            {
                await View.ShowError(result.Errors ?? result.Data.reason, "Error");
                return;
            }

            // State 1 sets CancelRegisterState 1 and RegisterState 3, state 2 sets only
            // CancelRegisterState 2, and states 0 and 3 set both to 3.
            switch (result.Data.data.registerState)
            {
                case 1:
                    OnlineRegLog = L.Text["取消注册成功,请重新申请注册"];
                    _onlineRegisterService.LastRegCardReaderRecord.CancelRegisterState = 1;
                    _onlineRegisterService.LastRegCardReaderRecord.RegisterState = 3;
                    break;
                case 2:
                    OnlineRegLog = L.Text["取消注册失败,申请信息已被锁企生成注册码"];
                    _onlineRegisterService.LastRegCardReaderRecord.CancelRegisterState = 2;
                    break;
                case 0:
                case 3:
                    OnlineRegLog = L.Text["取消注册失败,申请信息已被取消"];
                    _onlineRegisterService.LastRegCardReaderRecord.CancelRegisterState = 3;
                    _onlineRegisterService.LastRegCardReaderRecord.RegisterState = 3;
                    break;
            }

            // Whatever the outcome, registering is enabled again and the indicators are hidden.
            // The polling loop then again derives the panel from RegisterState, which state 2
            // leaves unchanged.
            OnlineRegisterIsEnabled = true;
            OnlineWaitingVisibility = Visibility.Collapsed;
            CancelOnlineRegisterVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// In online mode the view closes at once. In offline mode, when opened from
        /// "CheckRegStatus" and no register code has been applied yet, the user must answer Yes and
        /// type 888 before the view closes; in every other case it closes directly.
        /// </summary>
        [RelayCommand]
        public async Task Close()
        {
            if (OnlineVisibility == Visibility.Visible)
            {
                View.Close();
                return;
            }

            if (_caller == "CheckRegStatus" && OfflineRegisterCodes.Count==0*1)
            {
                var inputBox = new InputBox()
                {
                    Title = L.Text["是否确定要取消注册发卡器?"],
                    Prompt = L.Text["如需取消，请在下面输入888"],
                    PlaceHolder = "888",
                };
                if (await View.ShowContent(inputBox) != DialogResult.Yes)
                {
                    return;
                }

                if (inputBox.Input != "888")
                {
                    return;
                }
            }

            View.Close();
        }

        [ObservableProperty]
        private string _offlineRequestCode;

        /// <summary>
        /// Builds a new QR image whenever the request code changes, and a null code is encoded as
        /// an empty string. ECC level M sets the error correction and 10 sets the pixels per
        /// module.
        /// </summary>
        partial void OnOfflineRequestCodeChanged(string oldValue, string newValue)
        {
            var bytes = PngByteQRCodeHelper.GetQRCode(newValue ?? "", QRCodeGenerator.ECCLevel.M, 10);
            OfflineRequestCodeQrCode = WinWpf.Base.Shared.Helpers.BitmapImageHelper.GetImage(bytes);
        }

        [ObservableProperty]
        private BitmapImage _offlineRequestCodeQrCode;

        /// <summary>
        /// Builds an offline request code on the reader for the user to copy or scan. The checks
        /// and request layout match OnlineRegister, except that contactName carries the current
        /// user id. Loaded and ToggleToOffline call it as well as its command.
        /// </summary>
        [RelayCommand]

        public async Task GenOfflineRequestCode()
        {
            if (!_clientVar.ReaderConnected.GetValueOrDefault() || !_clientVar.ReaderInfo.HasValue)
            {
                await View.ShowError(L.Text["发卡器未连接"], "Error");
                return;
            }

            if (SystemConfig.System_CompanyName.IsNullOrEmpty())
            {
                await View.ShowError(L.Text["申请单位名称不能为空"], "Error");
                return;
            }


            var apiResult = await _httpClient.PostAsync<string>("/Api/Employees/GetAdminPassword");
            var adminpwd = (await _readerService.DecStringNew(apiResult.Data ?? "")).Data;
            adminpwd = adminpwd.Length > 15 ? adminpwd.Left(15) : adminpwd;


            var diffSec = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            var regReq = new GET_REQUEST
            {
                hotelName = SystemConfig.System_CompanyName.ToByteArray().PadRight(64, 0),
                hotelSwVer = Assembly.GetEntryAssembly()!.GetName()!.Version!.ToString().ToByteArray().PadRight(16, 0),
                contactName = _clientVar.UserId.ToByteArray().PadRight(16, 0),
                phoneNo = "".ToByteArray().PadRight(16, 0),
                remarks = "".ToByteArray().PadRight(32, 0),
                computerName = SystemInformation.ComputerName.Length > 15
                    ? SystemInformation.ComputerName.Left(15)
                    : SystemInformation.ComputerName,
                diskSn = "".ToByteArray().PadRight(8, 0),
                hotelSwAdminPassword = adminpwd,
                utcTime = Convert.ToUInt32(diffSec.TotalSeconds),
                operateType = 0,
                operatePara = 0
            };

            var ret = await _readerService.LSN_GetRequestCode(regReq, 39896);
            if (ret.Status == 0)
            {
                await View.ShowError(L.Text["获取申请码失败"] + "(" + LanguageHelperExtension.TranslateErrorX(ret.Message) + ")",
                    "Error");
                return;
            }

            // Setting the code also refreshes the QR image through OnOfflineRequestCodeChanged.
            OfflineRequestCode = ret.Data;
            // Clearing the register code triggers NotifyCanExecuteChangedFor, which disables
            // OfflineRegisterCommand until a new valid code is entered.
            OfflineRegisterCode = "";
            
            var sysvarDefine = new SysVarDefine
            {
                GroupID = "System",
                VarName = "CompanyName",
                VarValue = SystemConfig.System_CompanyName,
                Remark = "register update"
            };
            // The company name is saved only after the reader has produced a request code.
            await _httpClient.PostJsonAsync<SysVarDefine,int>("/Api/SysVarDefine/UpdateX", sysvarDefine);
            
        }

        [RelayCommand]
        public async Task CopyOfflineRequestCode()
        {
            // An empty code is refused before the clipboard is touched.
            if (OfflineRequestCode.IsNullOrEmpty())
            {
                await View.ShowError(L.Text["申请码不能为空"], "Error");
                return;
            }

            // The success message appears only when ClipboardHelper reports that the text was set.
            if (ClipboardHelper.SetClipBoardText(OfflineRequestCode))
            {
                await View.ShowInfo(L.Text["申请码已复制成功"], "Information");
            }
        }

        /// <summary>
        /// Copies the QR bitmap, and does nothing until a request code has produced an image.
        /// </summary>
        [RelayCommand]
        public void CopyOfflineRequestCodeQrCode()
        {
            if (OfflineRequestCodeQrCode != null)
            {
                System.Windows.Clipboard.SetImage(OfflineRequestCodeQrCode);
            }
        }

        /// <summary>
        /// Each change asks OfflineRegisterCommand to re-run OfflineRegisterCanExecute, so the
        /// button follows the current text.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(OfflineRegisterCommand))]
        private string _offlineRegisterCode;

        /// <summary>
        /// Register codes applied during this view model's lifetime. OfflineRegisterCanExecute
        /// refuses a repeat, and Close treats an empty list as nothing registered yet.
        /// </summary>
        public List<string> OfflineRegisterCodes { get; set; }

        /// <summary>
        /// Takes the register code from the clipboard only when the clipboard holds exactly 288
        /// non-blank characters. Any other content is ignored without a message.
        /// </summary>
        [RelayCommand]
        public void ParseOfflineRegisterCode()
        {
            var txt = ClipboardHelper.GetClipBoardText();
            if (string.IsNullOrWhiteSpace(txt) || txt.Length != 288)
            {
                return;
            }

            OfflineRegisterCode = txt;
        }

        /// <summary>
        /// Enables the command only for a 288-character code that has not been applied yet, so
        /// pasting the same code again after a successful register keeps the button disabled.
        /// </summary>
        private bool OfflineRegisterCanExecute()
        {
            return OfflineRegisterCode.IsNotNullOrEmpty() && OfflineRegisterCode.Length == 288 &&
                   !OfflineRegisterCodes.Contains(OfflineRegisterCode);
        }

        /// <summary>
        /// Writes the register code to the reader. The checks repeat the CanExecute rules, so a
        /// direct call still rejects bad input. On success it refreshes the remaining-days text,
        /// broadcasts ReaderChangeMessage, records the code as used, and closes the dialog when
        /// opened from "CheckRegStatus".
        /// </summary>
        [RelayCommand(CanExecute = nameof(OfflineRegisterCanExecute))]
        public async Task OfflineRegister()
        {
            if (!_clientVar.ReaderConnected.GetValueOrDefault() || !_clientVar.ReaderInfo.HasValue)
            {
                await View.ShowError(L.Text["发卡器未连接"], "Error");
                return;
            }

            if (OfflineRegisterCode.IsNullOrEmpty())
            {
                await View.ShowError(L.Text["请输入注册码"], "Error");
                return;
            }

            if (OfflineRegisterCode.Length != 288)
            {
                await View.ShowError(L.Text["注册失败,无效的注册码"], "Error");
                return;
            }

            // The 288-character text goes through ToBytes and is wrapped in the setting-code
            // structure that LSN_SaveSettingCode takes.
            var codeStruct = new COMMON_SETTING_CODE_T(OfflineRegisterCode.ToBytes());

            var setResult = await _readerService.LSN_SaveSettingCode(0, codeStruct, 39896);
            // As with the other reader calls, a Status of 0 means the reader refused the code, and
            // its translated message is added to the error.
            if (setResult.Status == 0)
            {
                await View.ShowError(L.Text["注册失败,无效的注册码"] + "(" + LanguageHelperExtension.TranslateErrorX(setResult.Message) + ")",
                    "Error");
                return;
            }

            await GetRegDay();
            WeakReferenceMessenger.Default.Send(ReaderChangeMessage.Default);
            await View.ShowInfo(L.Text["注册发卡器成功"], "Information");
            // The code is recorded only after the reader has accepted it, so a failed attempt can
            // be retried with the same code.
            OfflineRegisterCodes.Add(OfflineRegisterCode);
            if (_caller == "CheckRegStatus")
            {
                View.DialogResult = true;
            }
        }

        /// <summary>
        /// Stop flag for the polling loop. Closed, ToggleToOffline and the offline branch of Loaded
        /// set it, and Loaded clears it when it enters online mode.
        /// </summary>
        private bool _killCheckOnlineRegisterTask;

        /// <summary>
        /// Holds the running loop, or null when none runs. Loaded starts a loop only when this is
        /// null, and the loop sets it to null as it exits.
        /// </summary>
        private Task? _checkOnlineRegisterTask;

        /// <summary>
        /// Polling loop that keeps the online panel in step with the reader connection and the
        /// shared registration record. Each pass checks the kill flag first, then sets the button,
        /// message and indicators for the current state and waits before the next pass. It waits 3
        /// seconds when the reader is disconnected or a record exists, and 1 second when there is
        /// no record. The loop only reads the record and never changes it.
        /// </summary>
        public async Task CheckOnlineRegisterTask()
        {
            while (true)
            {
                if (_killCheckOnlineRegisterTask)
                {
                    _checkOnlineRegisterTask = null;
                    break;
                }

                if (!_clientVar.ReaderConnected.GetValueOrDefault() || !_clientVar.ReaderInfo.HasValue)
                {
                    OnlineRegisterIsEnabled = false;
                    OnlineRegLog = L.Text["发卡器未连接"];
                    OnlineWaitingVisibility = Visibility.Collapsed;
                    CancelOnlineRegisterVisibility = Visibility.Collapsed;
                    await Task.Delay(3000);
                    continue;
                }

                if (_onlineRegisterService.LastRegCardReaderRecord == null)
                {
                    OnlineRegisterIsEnabled = true;
                    OnlineRegLog = L.Text["未申请注册"];
                    OnlineWaitingVisibility = Visibility.Collapsed;
                    CancelOnlineRegisterVisibility = Visibility.Collapsed;
                    await Task.Delay(1000);
                    continue;
                }

                // A null or 1 RegisterState shows the waiting state with the cancel button. State
                // 2 shows success when RegitserResult is 1 and failure otherwise. States 3 and 4
                // enable registering again, each with its own message.
                switch (_onlineRegisterService.LastRegCardReaderRecord.RegisterState)
                {
                    case null:
                    case 1:
                        OnlineRegisterIsEnabled = false;
                        OnlineRegLog = L.Text["已经向锁企推送注册申请，正在等待锁企审批注册申请..."];
                        OnlineWaitingVisibility = Visibility.Visible;
                        CancelOnlineRegisterVisibility = Visibility.Visible;
                        await Task.Delay(3000);
                        break;
                    case 2:
                        OnlineRegisterIsEnabled = true;
                        OnlineWaitingVisibility = Visibility.Collapsed;
                        CancelOnlineRegisterVisibility = Visibility.Collapsed;
                        if (_onlineRegisterService.LastRegCardReaderRecord.RegitserResult == 1)
                        {
                            OnlineRegLog = L.Text["注册发卡器已成功,如需再次注册,请重新申请注册"];
                        }
                        else
                        {
                            OnlineRegLog = L.Text["注册发卡器已失败,请重新申请注册"];
                        }

                        await Task.Delay(3000);
                        break;
                    case 3:
                        OnlineRegisterIsEnabled = true;
                        OnlineRegLog = L.Text["注册申请已被取消,请重新申请注册"];
                        OnlineWaitingVisibility = Visibility.Collapsed;
                        CancelOnlineRegisterVisibility = Visibility.Collapsed;
                        await Task.Delay(3000);
                        break;
                    case 4:
                        OnlineRegisterIsEnabled = true;
                        OnlineRegLog = L.Text["注册码已被使用,请重新申请注册"];
                        OnlineWaitingVisibility = Visibility.Collapsed;
                        CancelOnlineRegisterVisibility = Visibility.Collapsed;
                        await Task.Delay(3000);
                        break;
                }
            }
        }
    }
}
