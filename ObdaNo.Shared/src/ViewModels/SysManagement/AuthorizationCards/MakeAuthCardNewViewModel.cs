/*
 * Drives a dialog that makes a new authorization card or reissues one through the connected card
 * reader, either online through a cloud service or offline by exchanging codes by hand. On load it
 * checks whether the cloud server can be reached and shows either the online or the offline panel.
 * Online, OnlineRegister has the reader build a request code, submits it to the cloud and stores a
 * record in OnlineRegisterService. CheckOnlineRegisterTask polls that shared record and mirrors
 * its state into the log text and controls. Offline, GenOfflineRequestCode shows a request code as
 * text and QR image, and OfflineRegister writes a pasted 288-character register code to a card.
 * The poll loop stops once _killCheckOnlineRegisterTask is set, and a success message or a
 * successful offline write closes the dialog with a true result.
 */
using ObdaNo.Shared.Services;
using LockSDK.Service;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Views.SysManagement.AuthorizationCards;
using Furion.Localization;
using Furion.UnifyResult;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Models;
using LockSDK.Api.Models;
using Microsoft.Win32;
using MiniExcelLibs;
using QRCoder;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Z.ExtensionMethods.VB;
using WinWpf.Base.Shared.Helpers;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.Messaging;
using ObdaNo.Shared.Messages;
using Infrastructure.Shared.Extensions;
using System.Reflection;
using WinWpf.Shared.Controls;


namespace ObdaNo.Shared.ViewModels.SysManagement.AuthorizationCards;

public partial class MakeAuthCardNewViewModel : ViewModelBase
{
    private readonly SystemConfigService _systemConfigService;
    private readonly ReaderService _readerService;
    private readonly HttpClient _httpClient;
    private readonly ClientVar _clientVar;
    private readonly ObdanoCloudServices _obdanoCloudServices;
    private readonly OnlineRegisterService _onlineRegisterService;

    /// <summary>
    /// Stop flag for the poll loop, set by Loaded when the cloud is unreachable, by ToggleToOffline
    /// and by Closed; the loop checks it only at the start of each pass, so it can end up to one
    /// delay later.
    /// </summary>
    private bool _killCheckOnlineRegisterTask;
    /// <summary>
    /// Handle of the running poll loop, used so Loaded starts it only when none is running; the
    /// loop sets it back to null when it exits.
    /// </summary>
    private Task? _checkOnlineRegisterTask;

    [ObservableProperty]
    private SystemConfig? _systemConfig;

    /// <summary>
    /// 1 means a new card; any other value means a reissue. The same value goes to the reader as
    /// operateType, to the stored record as RegisterType and to LSN_MakeClientCard.
    /// </summary>
    public int MakeType { set; get; }

    [ObservableProperty]
    private string? _viewTitle;

    [ObservableProperty]
    private Visibility _showWarningVisibility = Visibility.Collapsed;

    public MakeAuthCardNewViewModel(SystemConfigService systemConfigService, ReaderService readerService,
        HttpClient httpClient, ClientVar clientVar, ObdanoCloudServices obdanoCloudServices,
        OnlineRegisterService onlineRegisterService)
    {
        _systemConfigService = systemConfigService;
        _readerService = readerService;
        _httpClient = httpClient;
        _clientVar = clientVar;
        _obdanoCloudServices = obdanoCloudServices;
        _onlineRegisterService = onlineRegisterService;
    }
    
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {


        // The loading overlay is disposed when the block ends, after the cloud check and either
        // the poll start or offline code generation have finished.
        using (View.ShowLoading("Loading"))
        {
            WeakReferenceMessenger.Default.Register<MakeAuthCardSuccessMessage>(this, HandleMakeAuthCardSuccess);
            // Tells the shared service this dialog is open; Closed sets it back to false.
            _onlineRegisterService.MakeAuthCardNewViewIsOpen = true;
            // For a reissue the title changes and the warning banner is shown; a new card keeps
            // the banner collapsed.
            if (MakeType == 1)
            {
                ViewTitle = L.Text["制作新授权卡"];
            }
            else
            {
                ViewTitle = L.Text["补发授权卡"];
                ShowWarningVisibility = Visibility.Visible;
            }

            OnlineRegLog = L.Text["未申请制作"];
            
            // SystemConfig must be loaded here before OnlineRegister or GenOfflineRequestCode read
            // System_CompanyName.
            SystemConfig = await _systemConfigService.GetConfigAsync();

            var obdanoCloudServer =  await _obdanoCloudServices.CanAccessObdanoCloudServer();
            if (obdanoCloudServer)
            {
                OnlineVisibility = Visibility.Visible;
                OfflineVisibility = Visibility.Collapsed;
            
                _killCheckOnlineRegisterTask = false;
                // StartNew on an async delegate yields a Task<Task>; awaiting it returns the inner
                // task once the loop reaches its first await, so Loaded continues while polling
                // goes on. The ??= keeps a second Loaded from starting a second loop while one is
                // still recorded.
                _checkOnlineRegisterTask ??= await Task.Factory.StartNew(CheckOnlineRegisterTask);
            }
            else
            {
                OnlineVisibility = Visibility.Collapsed;
                OfflineVisibility = Visibility.Visible;
                _killCheckOnlineRegisterTask = true;
                
                // With no cloud access the offline request code is generated at once, so the user
                // sees a code and QR image without pressing anything.
                await GenOfflineRequestCode();
            }
        }
        
    }
    
    /// <summary>
    /// 处理制卡成功消息，关闭窗口
    /// </summary>
    private void HandleMakeAuthCardSuccess(object recipient, MakeAuthCardSuccessMessage message)
    {
        try
        {
            // Dispatcher.Invoke moves the assignment onto the UI thread, since the message may be
            // sent from another thread. Setting DialogResult on a window that was not opened with
            // ShowDialog, or is already closed, throws InvalidOperationException.
            View.Dispatcher.Invoke(() => View.DialogResult = true);
        }
        catch (Exception)
        {
            // 忽略异常
        }
    }

    public override Task Closed(object sender, EventArgs e)
    {
        _onlineRegisterService.MakeAuthCardNewViewIsOpen = false;
        // Ends the poll loop so it stops touching this view model after the window is gone.
        _killCheckOnlineRegisterTask = true;
        return base.Closed(sender, e);
    }

    #region 切换到离线

    [ObservableProperty]
    private Visibility _onlineVisibility= Visibility.Collapsed;
    
    [ObservableProperty]
    private Visibility _offlineVisibility= Visibility.Collapsed;
    
    /// <summary>
    /// Switches from the online panel to the offline one. It does nothing if the online panel is
    /// not showing, so repeated clicks never regenerate the request code.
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
        
        // Stopping the poll loop keeps it from overwriting the online status fields after the user
        // has left the online path.
        _killCheckOnlineRegisterTask = true;

        await GenOfflineRequestCode();
    }
    #endregion

    #region 关闭
    /// <summary>
    /// Online, the window closes at once. Offline, it closes without asking only after at least one
    /// card has been written in this window; otherwise the user must confirm and type 888.
    /// </summary>
    [RelayCommand]
    public async Task Close()
    {
        if (OnlineVisibility == System.Windows.Visibility.Visible)
        {
            View.Close();
            return;
        }

        if (OfflineRegisterCodes.Count == 0)
        {
            var inputBox = new InputBox() { Title = L.Text["是否确定要取消制作授权卡?"].Value, Prompt = L.Text["如需取消，请在下面输入888"].Value, PlaceHolder = "888" };
            var result = await View.ShowContent(inputBox);

            // Any answer other than Yes, or any text other than exactly 888, leaves the window
            // open.
            if (result != System.Windows.Forms.DialogResult.Yes)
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
    #endregion
    
    

    #region 申请制作
    /// <summary>
    /// Runs until the stop flag is set and reflects reader and registration state into
    /// OnlineRegisterIsEnabled, OnlineRegLog, OnlineWaitingVisibility and
    /// CancelOnlineRegisterVisibility.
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
            
            // With no reader, applying is disabled and the loop waits 3 seconds before checking
            // again.
            if (_clientVar.ReaderConnected != true || !_clientVar.ReaderInfo.HasValue)
            {
                OnlineRegisterIsEnabled = false;
                OnlineRegLog = L.Text["发卡器未连接"];
                OnlineWaitingVisibility = Visibility.Collapsed;
                CancelOnlineRegisterVisibility = Visibility.Collapsed;

                await Task.Delay(3000);
                continue;
            }

            // The record is the shared one that OnlineRegister sets and CancelOnlineRegister
            // updates, read fresh on every pass.
            var lastMakeAuthCardRecord = _onlineRegisterService.LastMakeAuthCardRecord;
            // No record yet means nothing has been applied for, so the apply button is enabled and
            // the loop checks again after 1 second.
            if (lastMakeAuthCardRecord == null)
            {
                OnlineRegisterIsEnabled = true;
                OnlineRegLog = L.Text["未申请制作"];
                OnlineWaitingVisibility = Visibility.Collapsed;
                CancelOnlineRegisterVisibility = Visibility.Collapsed;

                await Task.Delay(1000);
                continue;
            }

            switch (lastMakeAuthCardRecord.RegisterState)
            {
                // A null state is treated the same as 1, pending at the lock vendor: apply is
                // disabled and the waiting indicator and cancel button are shown.
                case null:
                case 1:
                    OnlineRegisterIsEnabled = false;
                    OnlineRegLog = L.Text["已经向锁企推送制作授权卡的申请，正在等锁企进行授权..."];
                    OnlineWaitingVisibility = Visibility.Visible;
                    CancelOnlineRegisterVisibility = Visibility.Visible;
                    await Task.Delay(3000);
                    break;
                // State 2 means processing finished; RegitserResult 1 means the card was made, and
                // any other value is reported as a failure. Either way the user may apply again.
                case 2:
                    OnlineRegisterIsEnabled = true;
                    OnlineWaitingVisibility = Visibility.Collapsed;
                    CancelOnlineRegisterVisibility = Visibility.Collapsed;
                    if (lastMakeAuthCardRecord.RegitserResult == 1)
                    {
                        OnlineRegLog = L.Text["制作授权卡已成功,如需再次制作,请重新申请制作"];
                    }
                    else 
                    {
                        OnlineRegLog = L.Text["制作授权卡已失败,请重新申请制作"] ;
                    }
                    
                    await Task.Delay(3000);
                    break;
                // State 3 is a cancelled application. CancelOnlineRegister sets this state after a
                // successful or redundant cancel.
                case 3:
                    OnlineRegisterIsEnabled = true;
                    OnlineRegLog = L.Text["制作申请已被取消,请重新申请制作"];
                    OnlineWaitingVisibility = Visibility.Collapsed;
                    CancelOnlineRegisterVisibility = Visibility.Collapsed;

                    await Task.Delay(3000);
                    break;
                // State 4 means the register code has already been used, so a new application is
                // needed.
                case 4:
                    OnlineRegisterIsEnabled = true;
                    OnlineRegLog = L.Text["注册码已被使用,请重新申请制作"];
                    OnlineWaitingVisibility = Visibility.Collapsed;
                    CancelOnlineRegisterVisibility = Visibility.Collapsed;

                    await Task.Delay(3000);
                    break;
            }
        }
    }

    /// <summary>
    /// Starts as "Loading"; Loaded replaces it before the cloud check.
    /// </summary>
    [ObservableProperty] 
    private string? _onlineRegLog = "Loading";

    [ObservableProperty] 
    private Visibility _onlineWaitingVisibility = Visibility.Collapsed;

    [ObservableProperty] 
    private bool _onlineRegisterIsEnabled;

    /// <summary>
    /// Online application: checks the reader and company name, asks for confirmation, builds a
    /// request, has the reader turn it into a request code, submits that to the cloud and saves a
    /// SystemRegister record pointing at the cloud's primaryId.
    /// </summary>
    [RelayCommand]
    public async Task OnlineRegister()
    {
        if (_clientVar.ReaderConnected != true || !_clientVar.ReaderInfo.HasValue)
        {
            await View.ShowError(L.Text["发卡器未连接"]);
            return;
        }

        if (SystemConfig.System_CompanyName.IsNullOrEmpty())
        {
            await View.ShowError(L.Text["申请单位名称不能为空"]);
            return;
        }

        var result = await View.ShowConfirm(L.Text["请确认申请单位名称是否正确?"]);
        if (result != System.Windows.Forms.DialogResult.Yes)
        {
            return;
        }

        // The admin password arrives from the server in encrypted form and the reader decrypts it.
        // A missing value is passed as an empty string.
        var pwb = await _httpClient.PostAsync<string>("/Api/Employees/GetAdminPassword");
        var pwResult = await _readerService.DecStringNew(pwb.Data ?? "");
        // The password is cut to at most 15 characters; a 20-character password keeps its first
        // 15, and one of 10 is unchanged.
        var hotelSwAdminPassword = pwResult.Data.Length > 15 ? pwResult.Data.Left(15) : pwResult.Data;

        // Seconds since the Unix epoch as a double; Convert.ToUInt32 rounds it to the nearest
        // whole number, with halves going to even, so 100.5 becomes 100.
        var utcTime = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

        // Byte fields go through PadRight with 0 and a field width of 64, 16, 32 or 8. Unlike the
        // offline request, contactName stays empty here. The computer name is cut to at most 15
        // characters.
        var request = new GET_REQUEST()
        {
            hotelName = SystemConfig.System_CompanyName.ToByteArray().PadRight(64, 0),
            hotelSwVer = Assembly.GetEntryAssembly()!.GetName().Version.ToString().ToByteArray().PadRight(16, 0),
            contactName = (""??"").ToByteArray().PadRight(16, 0),
            phoneNo = (""??"").ToByteArray().PadRight(16, 0),
            remarks = (""??"").ToByteArray().PadRight(32, 0),
            computerName = (SystemInformation.ComputerName.Length>=15? SystemInformation.ComputerName.Left(15): SystemInformation.ComputerName),
            diskSn = (""??"").ToByteArray().PadRight(8, 0),
            hotelSwAdminPassword = hotelSwAdminPassword,
            utcTime = Convert.ToUInt32(utcTime),
            operateType = (byte)MakeType,
            operatePara = 0
        };

        var getRequestCodeResult = await _readerService.LSN_GetRequestCode(request);
        // A Status of 0 from the reader means failure, and its message is translated for display.
        if (getRequestCodeResult.Status == 0)
        {
            await View.ShowError(L.Text["获取申请码失败"] + $"({getRequestCodeResult.Message.TranslateErrorX()})");
            return;
        }

        var applyData = await _obdanoCloudServices.ApplicationReg(getRequestCodeResult.Data);
        if (!applyData.Succeeded)
        {
            await View.ShowError($"{L.Text["申请制作失败"]}{applyData.Data?.reason}");
            return;
        }
        
        // A successful call is still a failure without a primaryId, because that id is what
        // CancelOnlineRegister later sends to the cloud.
        if (applyData.Data.data.primaryId.IsNullOrEmpty())
        {
            await View.ShowError(L.Text["申请制作失败"]+$"({applyData.Data?.resultCode})");
            return;
        }
        
        var newRecord = new SystemRegister()
        {
            ReaderSn = _clientVar.ReaderInfo.Value.readerSn.ToHexString(),
            RegisterType = MakeType,
            ApplicationCode = getRequestCodeResult.Data,
            PrimaryId = applyData.Data.data.primaryId,
            CreateUser =  _clientVar.UserId,
            CreateTime =  DateTime.Now
        };

        // The server assigns the record Id; it is copied back before the record is shared.
        var createResult = await _httpClient.PostJsonAsync<SystemRegister, int>("/Api/SystemRegister/Create", newRecord);
        if (!createResult.Succeeded)
        {
            await View.ShowError(createResult.Errors);
            return;
        }

        newRecord.Id = createResult.Data;
        // Publishing the record lets the poll loop pick it up on its next pass. The flag marks it
        // as new for the shared service.
        _onlineRegisterService.LastMakeAuthCardRecord = newRecord;
        _onlineRegisterService.HasNewMakeAuthCardRecord = true;
        
        //把配置中的公司名保存到系统设置
        var systemConfig = new SysVarDefine()
        {
            GroupID = "System",
            VarName = "CompanyName",
            VarValue = SystemConfig.System_CompanyName,
            Remark = "register update"
        };

        var saveResult = await _httpClient.PostJsonAsync<SysVarDefine, int>("/Api/SysVarDefine/UpdateX", systemConfig);
        
        // The waiting state is shown at once rather than after the loop's next pass.
        OnlineRegisterIsEnabled = false;
        OnlineRegLog = L.Text["已经向锁企推送制作授权卡的申请，正在等锁企进行授权..."];
        OnlineWaitingVisibility = Visibility.Visible;
        CancelOnlineRegisterVisibility = Visibility.Visible;
    }
    #endregion
    
    [ObservableProperty] 
    private Visibility _cancelOnlineRegisterVisibility = Visibility.Collapsed;

    /// <summary>
    /// Cancels the pending online application after the user confirms and types 888. It asks the
    /// cloud to cancel by the record's PrimaryId and updates the shared record from the state the
    /// cloud returns.
    /// </summary>
    [RelayCommand]
    public async Task CancelOnlineRegister()
    {
        var inputBox = new InputBox(){Title = L.Text["是否确定要取消申请?"].Value, 
            Prompt = L.Text["取消申请后，将需要重新申请制作授权卡，请谨慎操作！如需继续，请在下面输入888"].Value,
            PlaceHolder = "888"
        };
        var result = await View.ShowContent(inputBox);

        if (result!= System.Windows.Forms.DialogResult.Yes)
        {
            return;
        }

        if (inputBox.Input!= "888")
        {
            return;
        }
        
        var lastMakeAuthCardRecord = _onlineRegisterService.LastMakeAuthCardRecord;
        if (lastMakeAuthCardRecord == null)
        {
            await View.ShowError(L.Text["申请记录不存在"]);
            return;
        }
        
        var cancelResult = await _obdanoCloudServices.CancelRegiter(lastMakeAuthCardRecord.PrimaryId);
        // A failed call or a missing data payload stops here. The error shown is the call's
        // errors, or the cloud's reason if there are none.
        if (!cancelResult.Succeeded || cancelResult.Data.data.IsNull())
        {
            await View.ShowError(cancelResult.Errors ?? cancelResult.Data.reason);
            return;
        }
        
        switch (cancelResult.Data.data.registerState)
        {
            // Cancel accepted: RegisterState 3 makes the poll loop show the cancelled message from
            // then on.
            case 1:
                OnlineRegLog = L.Text["取消申请成功,请重新申请制作"];
                lastMakeAuthCardRecord.CancelRegisterState = 1;
                lastMakeAuthCardRecord.RegisterState = 3;
                break;
            // The vendor has already generated a register code, so only CancelRegisterState is set
            // and RegisterState keeps its value.
            case 2:
                OnlineRegLog =L.Text["取消申请失败,申请信息已被锁企生成注册码"];
                lastMakeAuthCardRecord.CancelRegisterState = 2;
                break;
            // 0 and 3 both mean the application was already cancelled, so the record is marked
            // cancelled as well.
            case 0:
            case 3:
                OnlineRegLog = L.Text["取消申请失败,申请信息已被取消"] ;
                lastMakeAuthCardRecord.CancelRegisterState = 3;
                lastMakeAuthCardRecord.RegisterState = 3;
                break;
        }
        
        // The apply button is re-enabled whatever the cloud answered; the loop may change it again
        // on its next pass.
        OnlineRegisterIsEnabled = true;
        OnlineWaitingVisibility = Visibility.Collapsed;
        CancelOnlineRegisterVisibility = Visibility.Collapsed;
    }

    #region 申请离线制作
    [ObservableProperty] 
    private string? _offlineRequestCode;

    /// <summary>
    /// Every change of the request code rebuilds the QR image, at error correction level M with 10
    /// pixels per module and a quiet zone. A null code is encoded as an empty string.
    /// </summary>
    partial void OnOfflineRequestCodeChanged(string? oldValue, string? newValue)
    {
        var png = PngByteQRCodeHelper.GetQRCode(newValue ?? "",QRCoder.QRCodeGenerator.ECCLevel.M,10,true);
        OfflineRequestCodeQrCode = BitmapImageHelper.GetImage(png);
    }

    [ObservableProperty]
    private BitmapImage? _offlineRequestCodeQrCode;

    /// <summary>
    /// Builds an offline request code with the reader using the same fields as OnlineRegister,
    /// except that contactName carries the current user id. It shows the code and clears any
    /// register code typed earlier.
    /// </summary>
    [RelayCommand]
    public async Task GenOfflineRequestCode()
    {
        if (_clientVar.ReaderConnected != true || !_clientVar.ReaderInfo.HasValue)
        {
            await View.ShowError(L.Text["发卡器未连接"]);
            return;
        }

        if (SystemConfig.System_CompanyName.IsNullOrEmpty())
        {
            await View.ShowError(L.Text["申请单位名称不能为空"]);
            return;
        }

        var pwd = await _httpClient.PostAsync<string>("/Api/Employees/GetAdminPassword");
        var pwResult = await _readerService.DecStringNew(pwd.Data ?? "");
        var hotelSwAdminPassword = pwResult.Data.Length > 15 ? pwResult.Data.Left(15) : pwResult.Data;

        var utcTime = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

        var request = new GET_REQUEST()
        {
            hotelName = SystemConfig.System_CompanyName.ToByteArray().PadRight(64, 0),
            hotelSwVer = Assembly.GetEntryAssembly()!.GetName().Version.ToString().ToByteArray().PadRight(16, 0),
            contactName = _clientVar.UserId.ToByteArray().PadRight(16, 0),
            phoneNo = (""??"").ToByteArray().PadRight(16, 0),
            remarks = (""??"").ToByteArray().PadRight(32, 0),
            computerName = (SystemInformation.ComputerName.Length>=15? SystemInformation.ComputerName.Left(15): SystemInformation.ComputerName),
            diskSn = (""??"").ToByteArray().PadRight(8, 0),
            hotelSwAdminPassword = hotelSwAdminPassword,
            utcTime = Convert.ToUInt32(utcTime),
            operateType = (byte)MakeType,
            operatePara = 0
        };

        var getRequestCodeResult = await _readerService.LSN_GetRequestCode(request);
        if (getRequestCodeResult.Status == 0)
        {
            await View.ShowError(L.Text["获取申请码失败"]+$"({getRequestCodeResult.Message.TranslateErrorX()})");
            return;
        }

        // Setting this triggers OnOfflineRequestCodeChanged, which redraws the QR image.
        OfflineRequestCode = getRequestCodeResult.Data;

        // Clearing the register code re-evaluates OfflineRegisterCommand, which stays disabled
        // until a new 288-character code is entered.
        OfflineRegisterCode = "";

        // The company name from the config is saved as the CompanyName system variable, as
        // OnlineRegister also does.
        var newRecord = new SysVarDefine()
        {
            GroupID = "System",
            VarName = "CompanyName",
            VarValue = SystemConfig.System_CompanyName,
            Remark = "register update"
        };

        var saveResult = await _httpClient.PostJsonAsync<SysVarDefine, int>("/Api/SysVarDefine/UpdateX", newRecord);
    }

    [RelayCommand]
    public async Task CopyOfflineRequestCode()
    {
        if ((this.OfflineRequestCode).IsNullOrEmpty())
        {
            await View.ShowError(L.Text["申请码不能为空"]);
            return;
        }

        // The confirmation appears only when the helper reports success; a failed copy shows
        // nothing.
        if (Infrastructure.Shared.Helpers.ClipboardHelper.SetClipBoardText(this.OfflineRequestCode))
        {
            await View.ShowInfo(L.Text["申请码已复制成功"]);
        }
    }

    /// <summary>
    /// Copies the QR image; nothing happens if no code has been generated yet.
    /// </summary>
    [RelayCommand]
    public void CopyOfflineRequestCodeQrCode()
    {
        if (this.OfflineRequestCodeQrCode != null)
        {
            System.Windows.Clipboard.SetImage(this.OfflineRequestCodeQrCode);
        }
    }
    #endregion

    #region 离线写入制卡授权
    /// <summary>
    /// Changes re-evaluate OfflineRegisterCommand's CanExecute, so the write button follows the
    /// code's validity.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OfflineRegisterCommand))]
    private string? _offlineRegisterCode;

    /// <summary>
    /// Codes already written in this window. A code in this list cannot be written again, and a
    /// non-empty list lets Close skip the 888 prompt.
    /// </summary>
    public List<string> OfflineRegisterCodes { get; set; } = new();

    /// <summary>
    /// Pastes a register code from the clipboard. Blank text, or text of any length but 288
    /// characters, is ignored silently and the current code is kept.
    /// </summary>
    [RelayCommand]
    public void ParseOfflineRegisterCode()
    {
        var activationString = Infrastructure.Shared.Helpers.ClipboardHelper.GetClipBoardText();
        if (string.IsNullOrWhiteSpace(activationString))
        {
            return;
        }

        if (activationString.Length != 288)
        {
            return;
        }

        this.OfflineRegisterCode = activationString;
    }

    #region  写入
    /// <summary>
    /// True only for a 288-character code not already written in this window; null or empty
    /// disables the command.
    /// </summary>
    private bool OfflineRegisterCanExecute()
    {
        return OfflineRegisterCode.IsNotNullOrEmpty() && OfflineRegisterCode.Length == 288 &&
               OfflineRegisterCodes.Contains(OfflineRegisterCode) == false;
    }

    /// <summary>
    /// Writes the register code to a card through the reader. The checks repeat the reader, empty
    /// and length rules because the method can also be called directly.
    /// </summary>
    [RelayCommand(CanExecute = nameof(OfflineRegisterCanExecute))]
    public async Task OfflineRegister()
    {

        if (_clientVar.ReaderConnected != true || !_clientVar.ReaderInfo.HasValue)
        {
            await View.ShowError(L.Text["发卡器未连接"]);
            return;
        }

        if (OfflineRegisterCode.IsNullOrEmpty())
        {
            await View.ShowError(L.Text["请输入注册码"]);
            return;
        }

        if (OfflineRegisterCode.Length != 288)
        {
            await View.ShowError(L.Text["制作授权卡失败,无效的注册码"]);
            return;
        }

        // The card ROM is read before writing; its data goes into the record saved on success.
        var readRom = await _readerService.LS_ReadRom();

        var registerCode = new REGISTER_CODE_T(OfflineRegisterCode.ToBytes());

        // MakeType tells the reader whether to make a new card or a reissue; a Status of 0 means
        // the register code was rejected.
        var result = await _readerService.LSN_MakeClientCard(MakeType, registerCode);
        if (result.Status == 0)
        {
            await View.ShowError(L.Text["制作授权卡失败,无效的注册码"] + $"({result.Message.TranslateErrorX()})");
        }
        else
        {
            await _onlineRegisterService.AddMakeClientCardRecord(readRom.Data, "OfflineRegister");
            
            await View.ShowInfo(L.Text["制作授权卡成功"]);
            // Recording the code blocks writing it twice and lets Close skip the 888 prompt.
            OfflineRegisterCodes.Add(OfflineRegisterCode);
            // A true DialogResult closes the dialog and reports success to whoever opened it.
            View.DialogResult = true;
        }
    }
    #endregion
    #endregion
}
