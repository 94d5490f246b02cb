#nullable enable
using AutoUpdaterDotNET;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Application.Contracts.Dtos.Employees;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Enums;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.SignalRs;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.Common;
using ObdaNo.Shared.Views.Help;
using ObdaNo.Shared.Views.Logins;
using Furion.Localization;
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Models;
using Infrastructure.Shared.UsbMonitorShare;
using LockSDK.Api.Models;
using LockSDK.Service;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Hosting;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.Helpers;
using WinWpf.Shared.Services;
using WinWpf.Shared.ViewModels.Base;
using Win.Shared.Lang;
using WinWpf.Shared.Views.Base;
using Z.ExtensionMethods.VB;
using SystemInformation = System.Windows.Forms.SystemInformation;

namespace ObdaNo.Shared.ViewModels.Logins;

/// <summary>
/// 登录窗体视图模型
/// </summary>
public partial class LoginViewModel : ObdaNo.Shared.ViewModels.Base.ViewModelBase
{
    /// <summary>
    /// 
    /// </summary>
    private readonly UserConfigService userConfigService;

    /// <summary>
    /// 
    /// </summary>
    private readonly SystemConfigService systemConfigService;

    /// <summary>
    /// 
    /// </summary>
    private readonly LockSDK.Service.ReaderService readerService;

    /// <summary>
    /// 
    /// </summary>
    private readonly ObdaNo.Shared.Services.ObdanoCloudServices obdanoCloudServices;

    /// <summary>
    /// 
    /// </summary>
    private readonly ObdaNo.Shared.Services.CheckRewriterService checkRewriterService;

    /// <summary>
    /// 
    /// </summary>
    private readonly ObdaNo.Shared.Services.MonitorService monitorService;

    /// <summary>
    /// 
    /// </summary>
    private readonly ObdaNo.Shared.Services.OnlineRegisterService _onlineRegisterService;

    /// <summary>
    /// 系统信息(包含注册码信息)
    /// </summary>
    public SystemConfig SystemConfig { get; set; } = null!;

    /// <summary>
    /// 
    /// </summary>
    private readonly HttpClient _httpClient;

    /// <summary>
    /// 
    /// </summary>
    private readonly ClientVar _clientVar;

    /// <summary>
    /// 
    /// </summary>
    private readonly HubClient _hubClient;

    /// <summary>
    /// 
    /// </summary>
    private readonly UsbDeviceService _usbDeviceService;

    /// <summary>
    /// 
    /// </summary>
    private readonly AutoUpdatorService? _autoUpdatorService;

    /// <summary>
    /// 
    /// </summary>
    /// <param name="userConfigService"></param>
    /// <param name="systemConfigService"></param>
    /// <param name="readerService"></param>
    /// <param name="obdanoCloudServices"></param>
    /// <param name="checkRewriterService"></param>
    /// <param name="monitorService"></param>
    /// <param name="onlineRegisterService"></param>
    /// <param name="httpClient"></param>
    /// <param name="clientVar"></param>
    /// <param name="hubClient"></param>
    /// <param name="usbDeviceService"></param>
    /// <param name="autoUpdatorService"></param>
    public LoginViewModel(UserConfigService userConfigService, SystemConfigService systemConfigService, LockSDK.Service.ReaderService readerService, ObdaNo.Shared.Services.ObdanoCloudServices obdanoCloudServices, ObdaNo.Shared.Services.CheckRewriterService checkRewriterService, ObdaNo.Shared.Services.MonitorService monitorService, ObdaNo.Shared.Services.OnlineRegisterService onlineRegisterService, HttpClient httpClient, ClientVar clientVar, HubClient hubClient, UsbDeviceService usbDeviceService, AutoUpdatorService? autoUpdatorService)
    {
        this.userConfigService = userConfigService;
        this.systemConfigService = systemConfigService;
        this.readerService = readerService;
        this.obdanoCloudServices = obdanoCloudServices;
        this.checkRewriterService = checkRewriterService;
        this.monitorService = monitorService;
        this._onlineRegisterService = onlineRegisterService;
        _httpClient = httpClient;
        _clientVar = clientVar;
        _hubClient = hubClient;
        _usbDeviceService = usbDeviceService;
        _autoUpdatorService = autoUpdatorService;
        // The version comes from the entry assembly; if there is no entry assembly or it has no
        // version, VersionNo stays null.
        VersionNo = Assembly.GetEntryAssembly()?.GetName().Version?.ToString();
    }

    /// <summary>
    /// 版本号
    /// </summary>
    [ObservableProperty]
    private string? _VersionNo;

    /// <summary>
    /// 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        ((Window)View).Activate();
        // Sets the default close type for this window; ShowMainView later closes it with StayOpen,
        // and the close command uses SystemClose explicitly.
        View.CloseType = CloseType.SystemClose;

        // 试图启动Web服务
        await TryStartWebService();

        // 获取用户配置(优先获取该配置,该配置里保存了最后登录用户名密码,服务器地址等)
        UserConfig = await userConfigService.GetConfigAsync();

        // 设置预设的ServerBaseAddress
        if (UrlHelper.IsVaildUrl(UserConfig.ServerBaseAddress, out Uri serverBaseAddress, true))
        {
            // The base address is only applied when the saved address parses as a valid URL;
            // otherwise the client keeps its current base address, and GetEmployees may then
            // switch to the localhost fallback.
            await SetBaseAddress(serverBaseAddress);
        }

        // 获取用户列表(如果获取失败,便会尝试使用本机的Web服务器地址)
        await GetEmployees();

        // 获取系统配置
        await GetSystemConfig();

        // Restores the last user. When no user was saved, it defaults to "Admin" with an empty
        // password so that CanLogin has a user ID.
        if (UserConfig.UserId.IsNullOrWhiteSpace())
        {
            UserId = "Admin";
            Password = string.Empty;
        }
        else
        {
            UserId = UserConfig.UserId;
            Password = UserConfig.Password;
        }
        // Assigning LanguageCode runs OnLanguageCodeChanged. Because the value equals
        // UserConfig.LanguageCode here, that handler only sets the Accept-Language header and
        // ClientVar, then returns before changing the language or saving.
        LanguageCode = UserConfig.LanguageCode;
        Languages = LanguageHelper.GetCultures();

        // USB监听服务启动(USB插入或拔出时重新连接发卡器)
        _usbDeviceService.StartMonitor(View, UsbArrivalRemove, UsbArrivalRemove);

        //程序自动更新
        _ = CheckUpdate();
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public override Task Closed(object sender, EventArgs e)
    {
        // Disposes the USB service started in Loaded, so reader reconnects stop once the login
        // window is closed.
        _usbDeviceService.Dispose();
        return base.Closed(sender, e);
    }

    /// <summary>
    /// 设置Web服务器地址
    /// </summary>
    /// <param name="serverBaseAddress"></param>
    /// <returns></returns>
    private async Task SetBaseAddress(Uri serverBaseAddress)
    {
        // 服务器地址是本机IP时,改用127.0.0.1
        if (IPHelper.GetLocalAllIP().Any(ip => ip == serverBaseAddress.Host))
        {
            UserConfig.RemoteServerIp = "127.0.0.1";
            UserConfig.RemoteServerPort = serverBaseAddress.Port;
            await userConfigService.SaveConfigAsync(UserConfig);
        }

        // The address is read back from UserConfig, not taken from the parameter, so the loopback
        // rewrite above takes effect.
        ServerBaseAddress = UserConfig.ServerBaseAddress;
        _httpClient.SetBaseAddress(new Uri(ServerBaseAddress!));
    }

    /// <summary>
    /// 
    /// </summary>
    private async Task TryStartWebService()
    {
        // Every failure in here is absorbed. A Win32Exception is ignored silently and anything
        // else is logged, so the method never throws and loading continues even if the Web service
        // is not running.
        try
        {
            // 在调试中,不自动启动服务
            if (Debugger.IsAttached) return;

            // Returns whether the service is registered and its executable path. The method stops
            // early when the service is not installed, its executable is missing, or it is already
            // running.
            var (exist, ImagePath, DisplayName) = NssmHelper.GetServiceParam("ObdaNo.Web.Service");

            // ObdaNo.Web.Service服务尚未安装
            if (!exist) return;

            // 可执行文件不存在
            if (!File.Exists(ImagePath)) return;

            var status = NssmHelper.GetServiceStatus("ObdaNo.Web.Service");
            // ObdaNo.Web.Service服务已经启动
            if (status == ServiceStatusEnum.Running) return;

            // The loading indicator is disposed when the method exits, whichever return path is
            // taken.
            using var _ = this.ShowLoading(L.Text["正在启动Web服务..."]);

            bool result;

            //  守护服务是否在运行
            var status_df = NssmHelper.GetServiceStatus("ObdaNo.Daemon.Service");
            // If the daemon service is running, it is asked over a named pipe to start the Web
            // service. Otherwise the executable is launched with the "runas" verb, which needs
            // UseShellExecute and is where the Win32Exception caught below can come from.
            if (status_df == ServiceStatusEnum.Running)
            {
                result = await SingleAppHelper.SendMessageToNamedPipe("ObdaNo.Daemon.Service", "StartService★ObdaNo.Web.Service");
            }
            else
            {
                var psi = new ProcessStartInfo(ImagePath)
                {
                    Verb = "runas", // 请求管理员权限
                    UseShellExecute = true
                };
                // result only means the request was delivered or a process was created, not that
                // the service is running; the polling loop below checks that.
                result = Process.Start(psi) != null;
           }

            
            // 尝试启动Web服务成功
            if (result)
            {
                // Polls the service status once per second. tryTimes drops after each delay and
                // the loop exits when it goes below zero, so starting from 30 it gives up after 31
                // delays (about 31 s). Timing out reports nothing; the later employee fetch shows
                // the error.
                var tryTimes = 30;
                while (true)
                {
                    var status1 = NssmHelper.GetServiceStatus("ObdaNo.Web.Service");
                    // ObdaNo.Web.Service服务已经启动
                    if (status1 == ServiceStatusEnum.Running)
                    {
                        break;
                    }
                    await Task.Delay(1000);
                    tryTimes--;
                    if (tryTimes < 0)
                    {
                        break;
                    }
                }
            }
        }
        // 如果用户选择"否"
        catch (Win32Exception)
        {
        }
        catch (Exception ex)
        {
            Log.Error($"{nameof(TryStartWebService)}:{ex}");
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="SoftWareName"></param>
    [ObservableProperty]
    private string? _System_SoftWareName;

    /// <summary>
    /// 
    /// </summary>
    /// <param name="CompanyName"></param>
    [ObservableProperty]
    private string? _System_CompanyName;

    /// <summary>
    /// 启用操作手册
    /// </summary>
    /// <param name="UseLoginHelp"></param>
    [ObservableProperty]
    private bool _UseLoginHelp = true;

    /// <summary>
    /// 
    /// </summary>
    /// <param name="UserConfig"></param>
    [ObservableProperty]
    private UserConfig _UserConfig;

    /// <summary>
    /// 
    /// </summary>
    /// <param name="Employees"></param>
    [ObservableProperty]
    private ObservableCollection<ObdaNo.Domain.Model.Entities.Employees> _Employees = [];

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    private async Task GetEmployees()
    {
        // UserId is captured before the list is cleared and written back on every return path, so
        // the chosen user survives the list being rebuilt.
        using var _ = this.ShowLoading(L.Text["正在获取用户列表..."]);
        var userId = UserId;

        Employees.Clear();
        // Relative path, so it resolves against the client's current base address.
        var resultDto = await _httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");

        if (!resultDto.Succeeded)
        {
            //如果服务器已经是 LocalHost:5024 ,则直接提示失败
            if (UserConfig != null && UserConfig.RemoteServerIp == "127.0.0.1" && UserConfig.RemoteServerPort == 5024)
            {
                // Restores the captured user before showing the error, as on the other exit paths.
                UserId = userId;
                await View!.ShowError(resultDto.Errors, L.Text["获取用户列表失败"]);
                return ;
            }
            // 获取LocalHost:5024的URL地址
            resultDto = await _httpClient.PostAsync<List<Employees>>(UserConfig.BuildBaseAddress("127.0.0.1", 5024) + "/Api/Employees/ReadAll/1");
            // The fallback request uses an absolute localhost URL, so it does not depend on the
            // current base address; if it also fails, the error is shown and the config stays
            // unchanged.
            if (!resultDto.Succeeded)
            {
                UserId = userId;
                await View!.ShowError(resultDto.Errors, L.Text["获取用户列表失败"]);
                return ;
            }

            // 启用LocalHost作为自己的服务器
            UserConfig.RemoteServerIp = "127.0.0.1";
            UserConfig.RemoteServerPort = 5024;
            // After a successful fallback, loopback is saved as the server and applied to the
            // client, so the following system-config fetch and the login go to localhost too.
            await userConfigService.SaveConfigAsync(UserConfig);

            ServerBaseAddress = UserConfig.ServerBaseAddress;
            _httpClient.SetBaseAddress(new Uri(ServerBaseAddress!));
        }

        // Each entry's EmpName is rewritten in place for display as "ID - Name"; for example,
        // EmpID "A01" with EmpName "Admin" becomes "A01 - Admin".
        foreach (var item in resultDto.Data)
        {
            item.EmpName = $"{item.EmpID} - {item.EmpName}";
            Employees.Add(item);
        }
        UserId = userId;
    }


    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    private async Task GetSystemConfig()
    {
        using var _ = this.ShowLoading(L.Text["正在获取系统信息..."]);
        // Failures come back through SystemConfig.Exception rather than as a thrown exception, so
        // both branches below are reached normally.
        SystemConfig = await systemConfigService.GetConfigAsync();

        if (SystemConfig.Exception is null)
        {
            // The software and company names are passed through L.Text so they show in the current
            // language; OnLanguageCodeChanged repeats this when the language changes.
            System_SoftWareName = L.Text[SystemConfig.System_SoftWareName];
            System_CompanyName = L.Text[SystemConfig.System_CompanyName];
            // A missing UseLoginHelp value is treated as false, which makes OpenQuickHelpFile do
            // nothing.
            UseLoginHelp = SystemConfig.UseLoginHelp ?? false;
        }
        else
        {
            // On failure the displayed names and the help flag keep their previous values.
            await View!.ShowError(SystemConfig.Exception.Message, L.Text["获取系统信息失败"]);
        }
    }


    /// <summary>
    /// 用户ID
    /// </summary>
    /// <param name="UserId"></param>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
    private string? _UserId;

    /// <summary>
    /// 密码
    /// </summary>
    /// <param name="Password"></param>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
    private string? _Password;

    /// <summary>
    /// 登录命令
    /// </summary>
    /// <returns></returns>
    [RelayCommand(CanExecute = nameof(CanLogin))]
    private async Task LoginAsync()
    {
        // 检查服务器地址的合法性
        if (!UrlHelper.IsVaildUrl(UserConfig.ServerBaseAddress, out var _, true))
        {
            // The URL is validated before any loading indicator is shown, so this early return
            // needs no cleanup.
            await View!.ShowError(L.Text["未设置Web服务器地址,\r\n或者Web服务器地址是无效的"], "Error");
            return;
        }

        // The indicator is declared outside the try block because it is updated partway through
        // and several paths return early; the finally block disposes it on every path.
        Loading? loading = null;
        try
        {
            loading = this.ShowLoading(L.Text["正在登陆系统..."]);

            //登录Web服务器
            var resultDto = await _httpClient.RemoveAddHeader("UserId", UserId!).RemoveAddHeader("UserHostName", Dns.GetHostName())
            .PostJsonAsync<LoginDto, EmployeesDto>("/Api/Employees/Login",
                new LoginDto
                {
                    UserId = UserId!,
                    Password = Password!,
                    HostName = Dns.GetHostName(),
                    HostIp = IPHelper.GetLocalFirstIP()
                });

            // The request above sets the UserId and UserHostName headers on the shared client
            // through RemoveAddHeader, so later requests keep carrying them. A failed login shows
            // the server's errors and leaves the user config unchanged.
            if (!resultDto.Succeeded)
            {
                await View!.ShowError(resultDto.Errors, "Error");
                return;
            }
            // The ID and name stored are the ones returned by the server, not the typed text.
            UserConfig.UserId = resultDto.Data.EmpID;
            UserConfig.UserName = resultDto.Data.EmpName;
            // The password is kept only when IsSavePassword is set; otherwise it is cleared to
            // null, so the next load restores a null password.
            UserConfig.Password = UserConfig.IsSavePassword ? Password : null;
            UserConfig.LanguageCode = LanguageCode;
            await userConfigService.SaveConfigAsync(UserConfig);

            // ClientVar carries the logged-in identity for the rest of the client after this
            // window closes.
            _clientVar.UserId = resultDto.Data.EmpID;
            _clientVar.UserName = resultDto.Data.EmpName;

            loading.Update(L.Text["正在初始化系统..."]);
            // The hub must connect before the loop tasks start. If it fails, the method returns
            // with the login window still open, but the user config has already been saved.
            var startResult = await StartHubClient();
            if (!startResult) return;

            await monitorService.RunLoopTask();

            await _onlineRegisterService.RunLoopTask();

            // The reader is checked only after both loop tasks have started, which is why they are
            // stopped before the application is asked to stop.
            var checkResult = await checkRewriterService.CheckReader();
            //如果发卡器未连接,则也无需打开软件并返回
            if (!checkResult)
            {
                //如果不结束打开发卡器进程,则无法关闭当前应用
                await monitorService.KillLoopTask();
                // Both loops are stopped in the same order they were started before
                // StopApplication is requested.
                await _onlineRegisterService.KillLoopTask();
                Ioc.Default.GetRequiredService<IHostApplicationLifetime>().StopApplication();
            }
            else
            {
                // Only a successful reader check leads to the main window.
                ShowMainView();
            }
        }
        finally
        {
            // Runs for every exit from the try block, including the early returns after a failed
            // login or hub start.
            loading?.Dispose();
        }
    }

    /// <summary>
    /// 启动Hub服务
    /// </summary>
    /// <returns></returns>
    private async Task<bool> StartHubClient()
    {
        // 启动Hub服务
        await _hubClient.Build();

        // 启动监听服务器系统变量变更的通知服务
        _hubClient.Connection.Remove(nameof(systemConfigService.OnSystemConfigChanged));
        // The handler is removed before it is registered, so repeated login attempts on the same
        // connection do not stack duplicate handlers.
        _hubClient.Connection.On<SystemConfig>(nameof(systemConfigService.OnSystemConfigChanged), systemConfigService.OnSystemConfigChanged);

        // 启动监听服务器恢复数据库的通知服务
        _hubClient.Connection.Remove("OnDatabasesRestored");
        // Same remove-then-register pattern for the database-restore notification, which is routed
        // to ClientVar.
        _hubClient.Connection.On("OnDatabasesRestored", _clientVar.RestartClientAfterRestoreDb);

        // A false result from StartAsync shows an error and makes LoginAsync stop before the loop
        // tasks start.
        var result = await _hubClient.StartAsync();

        if (!result)
        {
            await View!.ShowError(L.Text["连接Hub服务失败"], "Error");
            return false;
        }

        return true;
    }

    /// <summary>
    /// 
    /// </summary>
    private void ShowMainView()
    {
        //查找并关闭可能的登录窗体
        View.Close(CloseType.StayOpen);

        //显示主窗体
        var mainView = (Window)Ioc.Default.GetRequiredService<MainViewSelectService>().GetView();
        // The main view is resolved from the container through MainViewSelectService and opened
        // maximized.
        mainView.WindowState = WindowState.Maximized;
        mainView.Show();
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    private bool CanLogin() => UserId.IsNotNullOrEmpty() && LanguageCode.IsNotNullOrEmpty();

    /// <summary>
    /// 修改登录密码
    /// </summary>
    [RelayCommand]
    private void ModifyPwd()
    {
        // The current UserId is handed to the dialog's view model before it opens as a modal
        // dialog owned by the login window.
        var view = Ioc.Default.GetRequiredService<ChangePasswordView>();
        (view.ViewModel as ChangePasswordViewModel)!.UserId = UserId!;
        view.ShowDialog((Window)View);
    }

    /// <summary>
    /// 
    /// </summary>
    [RelayCommand]
    private void OpenSettingApiUrl()
    {
        // Closes any open popup before opening the dialog in which ServerBaseAddress is edited;
        // SaveApiUrl closes that dialog again.
        PopupHelper.Close();
        DialogHelper.Open();
    }

    /// <summary>
    /// 
    /// </summary>
    [RelayCommand]
    private async Task SaveApiUrl()
    {
        // The address is validated before the dialog closes, so an invalid entry leaves the dialog
        // open for correction.
        if (!UrlHelper.IsVaildUrl(ServerBaseAddress, out var serverBaseAddress, true))
        {
            await View!.ShowError(L.Text["无效的Web服务器地址"], "Error");
            return;
        }

        DialogHelper.Close();

        // 保存.Config文件
        UserConfig.RemoteServerIp = serverBaseAddress.Host;
        UserConfig.RemoteServerPort = serverBaseAddress.Port;
        await userConfigService.SaveConfigAsync(UserConfig);

        // 在成功保存后显示成功消息
        await View!.ShowInfo(L.Text["保存Web服务器地址成功"], "Information");

        // The address is read back from the saved config, then employees and the system config are
        // reloaded against the new server.
        ServerBaseAddress = UserConfig.ServerBaseAddress;
        _httpClient.SetBaseAddress(new Uri(ServerBaseAddress!));

        await GetEmployees();

        await GetSystemConfig();
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="ServerBaseAddress"></param>
    [ObservableProperty]
    private string? _ServerBaseAddress;

    /// <summary>
    /// 
    /// </summary>
    [RelayCommand]
    private void OpenQuickHelpFile()
    {
        // Does nothing when the login help is disabled by the system config.
        if (!UseLoginHelp) return;

        PopupHelper.Close();
        Ioc.Default.GetRequiredService<QuickHelpView>().Show();
    }

    /// <summary>
    /// 语言列表
    /// </summary>
    /// <param name="Languages"></param>
    [ObservableProperty]
    private List<Infrastructure.Shared.Models.LanguageModel> _Languages;

    /// <summary>
    /// 语言代码
    /// </summary>
    /// <param name="LanguageCode"></param>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
    private string? _LanguageCode;

    /// <summary>
    /// 语言代码改变
    /// </summary>
    /// <param name="value"></param>
    partial void OnLanguageCodeChanged(string? value)
    {
        // Empty or null codes are ignored, so clearing the selection neither changes headers nor
        // saves anything.
        if (string.IsNullOrEmpty(value))
            return;

        // The header and ClientVar are updated on every change, including the first assignment
        // during Loaded.
        _httpClient.RemoveAddHeader("Accept-Language", value);
        _clientVar.LanguageCode = value;

        // 如果语言代码和之前设置的相同或者是第一次设置,则无需保存到用户配置中
        if (UserConfig.LanguageCode == value) return;

        //改变语言
        TExtension.ChangeLanguage(value);

        //修改窗体流方向
        ((FrameworkElement)View!).FlowDirection = FlowDirectionHelper.GetFlowDirection();

        //更改系统变量的语言
        if (SystemConfig != null && SystemConfig.Exception == null)
        {
            // Re-localizes the system names, but only when a system config was loaded without
            // error.
            System_SoftWareName = L.Text[SystemConfig.System_SoftWareName];
            System_CompanyName = L.Text[SystemConfig.System_CompanyName];
        }

        UserConfig.LanguageCode = value;
        // Saved synchronously because this partial method returns void and cannot await.
        userConfigService.SaveConfig(UserConfig);
    }

    /// <summary>
    /// 系统诊断命令
    /// </summary>
    [RelayCommand]
    private async Task SystemDiagnostics()
    {
        // A single loading indicator covers all the steps and is disposed on every return.
        using var _1 = this.ShowLoading(L.Text["正在进行系统诊断..."]);

        // Any connect status other than 1 stops the diagnostic with an error before any server
        // call is made.
        if (await checkRewriterService.CheckConnectStatus() != 1)
        {
            await View!.ShowError(L.Text["发卡器未连接"], "Error");
            return;
        }

        if (!UrlHelper.IsVaildUrl(UserConfig.ServerBaseAddress, out var _, true))
        {
            await View!.ShowError(L.Text["未设置Web服务器地址,\r\n或者Web服务器地址是无效的"], "Error");
            return;
        }

        // The string returned by GetAdminPassword is passed to readerService.DecStringNew below; a
        // null Data is passed on as an empty string.
        var resultDto1 = await _httpClient.PostAsync<string>("/Api/Employees/GetAdminPassword");

        if (!resultDto1.Succeeded)
        {
            await View!.ShowError(resultDto1.Errors, "Error");
            return;
        }

        var result = await readerService.DecStringNew(resultDto1.Data ?? "");
        var password = result.Data!;
        // The result is limited to 15 characters; a 20-character value keeps only its first 15.
        password = password.Length > 15 ? password.Left(15) : password;

        //获取公司信息
        var resultDto2 = await _httpClient.PostJsonAsync<SysVarDefine, SysVarDefine>("/Api/SysVarDefine/Read", new SysVarDefine { GroupID = nameof(ListGroupTypeEnum.System), VarName = nameof(SystemVariableEnum.CompanyName) });
        if (!resultDto2.Succeeded)
        {
            await View!.ShowError(resultDto2.Errors, "Error");
            return;
        }
        // A missing company-name variable gives an empty hotel name.
        var hotelName = resultDto2.Data?.VarValue ?? "";

        //获取UTC时间
        var utcTicks = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        // Byte fields are padded to fixed widths: 64, 16, 16, 16, 32 and 8. The computer name is
        // cut to 15 characters, and utcTime is the seconds since 1970-01-01 UTC, rounded to a
        // UInt32.
        GET_REQUEST request = new()
        {
            hotelName = hotelName.ToByteArray().PadRight(64),
            hotelSwVer = Assembly.GetEntryAssembly()!.GetName().Version!.ToString().ToByteArray().PadRight(16),
            contactName = "".ToByteArray().PadRight(16),
            phoneNo = "".ToByteArray().PadRight(16),
            remarks = "System Diagnostics".ToByteArray().PadRight(32),
            computerName = SystemInformation.ComputerName.Length > 15 ? SystemInformation.ComputerName.Left(15) : SystemInformation.ComputerName,
            diskSn = "".ToByteArray().PadRight(8),
            hotelSwAdminPassword = password,
            utcTime = Convert.ToUInt32(utcTicks.TotalSeconds),
            operateType = 0,
            operatePara = 0
        };
        // A Status of 0 means failure, and the reader's message is shown in translated form.
        var result1 = await readerService.LSN_GetRequestCode(request, 39896u);
        if (result1.Status == 0)
        {
            await View!.ShowError($"{L.Text["获取申请码失败"]}({result1.Message.TranslateErrorX()})", "Error");
            return;
        }
        // Each request code is registered with the cloud service and then cancelled right away by
        // its primaryId; the cancel result is not checked.
        var result3 = await obdanoCloudServices.ApplicationReg(result1.Data!);
        if (!result3.Succeeded || result3.Data?.data is null)
        {
            await View!.ShowError($"{L.Text["系统诊断信息推送失败"]}{result3.Data?.reason}", "Error");
            return;
        }
        await obdanoCloudServices.CancelRegiter(result3.Data.data.primaryId);

        // The same request is sent a second time with operatePara set to 1, and the
        // register-then-cancel cycle is repeated.
        request.operatePara = 1;
        var result4 = await readerService.LSN_GetRequestCode(request, 39896u);
        if (result4.Status == 0)
        {
            await View!.ShowError($"{L.Text["获取申请码失败"]}({result4.Message.TranslateErrorX()})", "Error");
            return;
        }
        var result5 = await obdanoCloudServices.ApplicationReg(result4.Data!);
        if (!result5.Succeeded || result5.Data?.data is null)
        {
            await View!.ShowError($"{L.Text["系统诊断信息推送失败"]}{result5.Data?.reason}", "Error");
            return;
        }
        {
            var _2 = await obdanoCloudServices.CancelRegiter(result5.Data.data.primaryId);
            // The success message appears only after both passes have registered.
            await View!.ShowInfo(L.Text["系统诊断信息推送成功"], "Information");
        }
    }

    /// <summary>
    /// 快速登录注册模式命令
    /// </summary>
    [RelayCommand]
    private void SetupRegisterMode()
    {
        // Opened as a modal dialog without an owner window.
        Ioc.Default.GetRequiredService<SetupRegisterModeView>().ShowDialog();
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    [RelayCommand]
    private void CloseView()
    {
        // Closes with SystemClose, the same close type set in Loaded.
        View.Close(CloseType.SystemClose);
    }

    /// <summary>
    /// 统一管理USB插入拔出
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    private async ValueTask UsbArrivalRemove(UsbEventDeviceInterfaceArgs e)
    {
        try
        {
            // Runs on both arrival and removal, and any exception is swallowed so a failed
            // reconnect never propagates into the USB monitor.
            await checkRewriterService.ConnetReader();
        }
        catch { }
    }

    /// <summary>
    /// 检查更新并通知
    /// </summary>
    /// <returns></returns>
    public async Task CheckUpdate()
    {
        using var _ = this.ShowLoading(L.Text["正在检查更新..."]);

        if (UserConfig.IsNotNull() && SystemConfig.IsNotNull())
        {
            // A missing System_UpdateSource maps to 0. The user config is saved only when the
            // source actually differs.
            var updateSource = (UpdateSource)(SystemConfig?.System_UpdateSource ?? 0);
            if (UserConfig.UpdateSource != updateSource)
            {
                UserConfig.UpdateSource = updateSource;
                await userConfigService.SaveConfigAsync(UserConfig);
            }
        }

        // Subscribes just before the check; CheckUpdateCallback unsubscribes itself, so each call
        // to CheckUpdate adds a one-shot handler.
        _autoUpdatorService!.CheckUpdateCallback += CheckUpdateCallback;
        await _autoUpdatorService.CheckUpdate(CheckUpdateMode.QuietIfAvailable);
    }

    /// <summary>
    /// 检查更新
    /// </summary>
    /// <param name="args"></param>
    public void CheckUpdateCallback(UpdateInfoEventArgs args)
    {
        // Unsubscribes first, so the handler runs once even if an exception follows.
        _autoUpdatorService!.CheckUpdateCallback -= CheckUpdateCallback;
        try
        {
            // Errors and the no-update case end silently, with no message shown.
            if (args.Error != null)
                return;

            if (!args.IsUpdateAvailable)
                return;

            // The update download is started only when an update is available and no error was
            // reported.
            _autoUpdatorService.DownloadUpdateX(args);
        }
        catch (Exception ex)
        {
            // Exceptions from the download are logged rather than rethrown, since this runs as an
            // event callback.
            Log.Error($"On Login CheckUpdate fail:{ex}");
        }
    }
}
