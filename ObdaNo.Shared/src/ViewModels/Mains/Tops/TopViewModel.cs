/*
 * View model behind the main window's top bar. It toggles layout options that are saved to user
 * config, opens dialogs and windows resolved from the IoC container, and runs update checks. On
 * Loaded it subscribes to the update service's callback and registers a periodic scheduler job
 * whose JobFunc runs AutoCheck, and Closed removes both handlers. Manual and automatic checks both
 * go through AutoUpdatorService.CheckUpdate, and their results return through CheckUpdateCallback,
 * which reads the service's CheckUpdateMode to decide which messages to show. Commands that need a
 * permission call HasPower first.
 */
using AutoUpdaterDotNET;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Domain.Shared;
using ObdaNo.Shared.Jobs;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.BillInfos;
using ObdaNo.Shared.ViewModels.Logins;
using ObdaNo.Shared.ViewModels.Mains.RoomStatus;
using Furion.Localization;
using Furion.Logging.Extensions;
using Furion.Schedule;
using Furion.UnifyResult;
using Infrastructure.Shared.Helpers;
using MaterialDesignThemes.Wpf;
using Serilog;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ObdaNo.Shared.ViewModels.Sdks;
using ObdaNo.Shared.Views.About;
using ObdaNo.Shared.Views.BillInfos;
using ObdaNo.Shared.Views.Common;
using ObdaNo.Shared.Views.Help;
using ObdaNo.Shared.Views.Logins;
using ObdaNo.Shared.Views.Mains;
using ObdaNo.Shared.Views.Mains.RoomStatus;
using ObdaNo.Shared.Views.Sdks;
using ObdaNo.Shared.Views.SysManagement;
using Infrastructure.Shared;
using Infrastructure.Shared.Models;
using WinWpf.Shared.ViewModels.Base;
using WinWpf.Shared.Views.Base;
using CheckUpdateMode = WinWpf.Shared.Services.CheckUpdateMode;
using Update = WinWpf.Shared.Controls.Update;

namespace ObdaNo.Shared.ViewModels.Mains.Tops;

public partial class TopViewModel : ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
{
    private readonly HttpClient _httpClient;
    private readonly UserConfigService _userConfigService;
    private readonly ISchedulerFactory _schedulerFactory;
    private readonly AutoUpdatorService _autoUpdatorService;
    private readonly CheckUpdateJob _checkUpdateJob;
    private readonly SysPowerServices _sysPowerServices;
    private readonly ObdaNo.Domain.Shared.ClientVar _clientVar;

    [ObservableProperty] private bool showHintInfoIsChecked;
    [ObservableProperty] private bool showExpressCheckInIsChecked;
    /// <summary>
    /// Bound width of the express check-in column: 0.15 star when shown and 0 star when hidden, set
    /// by the constructor and ShowExpressCheckIn.
    /// </summary>
    [ObservableProperty] private GridLength expressCheckInViewColumnWidth;
    /// <summary>
    /// Paired with the width above: 200 when shown and 0 when hidden, so a hidden column can
    /// collapse completely instead of keeping a 200 minimum.
    /// </summary>
    [ObservableProperty] private double expressCheckInViewColumnMinWidth;

    public TopViewModel
    (
        HttpClient httpClient,
        UserConfigService userConfigService,
        ISchedulerFactory schedulerFactory,
        AutoUpdatorService autoUpdatorService,
        CheckUpdateJob checkUpdateJob,
        SysPowerServices sysPowerServices,
        ObdaNo.Domain.Shared.ClientVar clientVar
    )
    {
        _httpClient = httpClient;
        _userConfigService = userConfigService;
        _schedulerFactory = schedulerFactory;
        _autoUpdatorService = autoUpdatorService;
        _checkUpdateJob = checkUpdateJob;
        _sysPowerServices = sysPowerServices;
        _clientVar = clientVar;

        // These are defaults until Loaded runs, which replaces the express check-in flag with the
        // saved config value.
        ShowHintInfoIsChecked = true;
        ShowExpressCheckInIsChecked = true;
        ExpressCheckInViewColumnWidth = new GridLength(0.15, GridUnitType.Star);
        ExpressCheckInViewColumnMinWidth = 200;
    }

    /// <summary>
    /// Asks the power service whether funcID is allowed, passing an empty second argument. It
    /// returns true on success; otherwise it optionally shows the service's error list and returns
    /// false, and callers stop on false.
    /// </summary>
    public async Task<bool> HasPower(int funcID, bool showError = true)
    {
        var resultDto = await _sysPowerServices.GetPower(funcID, "");
        if (resultDto.Succeeded) return true;

        if (showError) await View.ShowError(resultDto.Errors, "Error");
        return false;
    }

    public override async Task Loaded(object sender, EventArgs e)
    {
        var config = await _userConfigService.GetConfigAsync();
        _autoUpdatorService.CheckUpdateCallback += CheckUpdateCallback;

        // The period is in milliseconds: 600 * 1000 = 600000 ms, so the job fires every ten
        // minutes under this trigger id.
        var trigger = TriggerBuilder.Period(600 * 1000)
            .SetTriggerId("CheckUpdateJob.Trigger.1");
        _schedulerFactory.AddJob<CheckUpdateJob>("CheckUpdateJob", trigger);
        // The scheduled job calls JobFunc, so each period runs an automatic check through
        // AutoCheck; Closed removes this same delegate.
        _checkUpdateJob.JobFunc += AutoCheck;

        // GetValueOrDefault turns a null setting into false, so a missing value hides the column.
        ShowExpressCheckInIsChecked = config.ShowQuickCheckin.GetValueOrDefault();
        // Applies the column width for the loaded flag and writes the flag back to config.
        ShowExpressCheckIn();
    }

    public override Task Closed(object sender, EventArgs e)
    {
        // Detaches from the services so they no longer call into this view model after it closes.
        _autoUpdatorService.CheckUpdateCallback -= CheckUpdateCallback;
        _checkUpdateJob.JobFunc -= AutoCheck;
        return base.Closed(sender, e);
    }

    /// <summary>
    /// This is async void because it is an event-style callback, so no caller can observe its
    /// exceptions; the outer catch logs any failure of the dispatcher call itself.
    /// </summary>
    private async void CheckUpdateCallback(UpdateInfoEventArgs args)
    {
        try
        {
            // InvokeAsync with an async lambda yields an operation wrapping a Task. The first
            // await gets that Task and the second waits for the lambda to finish, including its
            // finally block.
            await await View.Dispatcher.InvokeAsync(async () =>
            {
                try
                {
                    // The tray icon's context menu is disabled while a dialog may be open; the
                    // finally block re-enables it on every path, including the early return during
                    // a download.
                    var contextMenu = NotifyIconViewBase.Instance?.AS<NotifyIconView>().NotifyIcon.ContextMenuStrip;
                    if (contextMenu != null) contextMenu.Enabled = false;

                    if (args.Error != null)
                    {
                        // Errors are shown only for manual checks; automatic checks that fail show
                        // nothing.
                        if (_autoUpdatorService.CheckUpdateMode == CheckUpdateMode.Manu)
                            await View.ShowError(args.Error.Message, L.Text["检查更新失败"]);
                    }
                    else
                    {
                        Update update = new()
                        {
                            InstalledVersion = args.InstalledVersion?.ToString(),
                            CurrentVersion = args.CurrentVersion
                        };

                        if (args.IsUpdateAvailable)
                        {
                            // While a download is in progress no new prompt appears; a manual
                            // check gets a snackbar notice instead, and the return still runs the
                            // finally block.
                            if (_autoUpdatorService.IsDownloading)
                            {
                                if (_autoUpdatorService.CheckUpdateMode == CheckUpdateMode.Manu)
                                    Ioc.Default.GetRequiredService<ISnackbarMessageQueue>()
                                        .Enqueue(L.Text["系统正在更新中..."], true);
                                return;
                            }

                            update.UpdateTip = L.Text["检测到最新版本"];
                            update.OkButtonText = L.Text["更新"];
                            // The download starts only when the dialog returns Yes, and an error
                            // is shown if DownloadUpdateX returns false.
                            if (await View.ShowContent(update, false) == System.Windows.Forms.DialogResult.Yes)
                                if (!_autoUpdatorService.DownloadUpdateX(args))
                                    await View.ShowError(L.Text["检查更新失败"], "Error");
                        }
                        else
                        {
                            // With no update available, the up-to-date dialog appears only for a
                            // manual check.
                            if (_autoUpdatorService.CheckUpdateMode == CheckUpdateMode.Manu)
                            {
                                update.UpdateTip = L.Text["当前已是最新版本"];
                                update.OkButtonText = L.Text["确定"];
                                await View.ShowContent(update, false);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and shown; the finally block still re-enables the tray
                    // menu.
                    Log.Error(ex.ToString());
                    await View.ShowError(ex.Message, "Error");
                }
                finally
                {
                    var contextMenu = NotifyIconViewBase.Instance?.AS<NotifyIconView>().NotifyIcon.ContextMenuStrip;
                    if (contextMenu != null) contextMenu.Enabled = true;
                }
            });
        }
        catch (Exception ex)
        {
            Log.Error(ex.ToString());
        }
    }

    [RelayCommand]
    public async Task ManuCheck()
    {
        // The mode passed here is what CheckUpdateCallback reads from the service to choose which
        // messages to show.
        await _autoUpdatorService.CheckUpdate(CheckUpdateMode.Manu);
    }

    /// <summary>
    /// Its signature matches the job's JobFunc so it can be attached in Loaded; it always requests
    /// an automatic check.
    /// </summary>
    public async Task AutoCheck(JobExecutingContext context, CancellationToken token)
    {
        await _autoUpdatorService.CheckUpdate(CheckUpdateMode.Auto);
    }

    [RelayCommand]
    private void ShowHintInfo()
    {
        // Loads the whole config, copies the current checkbox value into it and saves it again.
        var config = _userConfigService.GetConfig();
        config.ShowHintInfo = ShowHintInfoIsChecked;
        _userConfigService.SaveConfig(config);
    }

    [RelayCommand]
    private void ShowExpressCheckIn()
    {
        var config = _userConfigService.GetConfig();
        config.ShowQuickCheckin = ShowExpressCheckInIsChecked;
        _userConfigService.SaveConfig(config);
        // Checked gives 0.15 star with a 200 minimum; unchecked gives 0 star with a 0 minimum, so
        // the column takes no space.
        if (ShowExpressCheckInIsChecked)
        {
            ExpressCheckInViewColumnWidth = new GridLength(0.15, GridUnitType.Star);
            ExpressCheckInViewColumnMinWidth = 200;
        }
        else
        {
            ExpressCheckInViewColumnWidth = new GridLength(0, GridUnitType.Star);
            ExpressCheckInViewColumnMinWidth = 0;
        }
    }

    [ObservableProperty] private bool showRoomStatusSettingIsChecked;

    [RelayCommand]
    private async Task ShowRoomStatusSetting()
    {
        // The toggle flag is cleared before the permission check, so it resets even when access is
        // denied.
        ShowRoomStatusSettingIsChecked = false;
        // When permission is denied, HasPower shows the error and the dialog is not opened.
        if (!await HasPower(SysFunctionsConsts.房态图显示设置)) return;
        var view = Ioc.Default.GetRequiredService<RoomStatusSettingView>();
        view.ShowDialog();
    }

    [RelayCommand]
    private void ShowSystemStyleSetting()
    {
        ShowRoomStatusSettingIsChecked = false;
        var view = Ioc.Default.GetRequiredService<SystemStyleSettingView>();
        view.Show();
    }

    [RelayCommand]
    private async Task CheckIn()
    {
        // When the room status view has a selected room, check-in goes through its menu action for
        // that room; otherwise a standalone check-in dialog opens, owned by the parent view.
        if (RoomStatusViewModel.Instance != null && RoomStatusViewModel.Instance.SelectedRoomStatus != null)
        {
            await RoomStatusViewModel.Instance.MenuCheckIn();
        }
        else
        {
            var view = Ioc.Default.GetRequiredService<CheckInView>();
            view.ShowDialog(View.ParentView);
        }
    }

    [RelayCommand]
    private async Task OpenHelpChm()
    {
        try
        {
            var config = await _userConfigService.GetConfigAsync();
            // Only "zh-CHS" and "zh-CHT" select the Chinese help file; any other code, including
            // null, gets the English one.
            bool isChinese = config.LanguageCode is "zh-CHS" or "zh-CHT";
            string chmPath = AppContext.BaseDirectory + (isChinese
                ? "\\Resources\\HelpChinese.chm"
                : "\\Resources\\HelpEnglish.chm");

            // A missing help file produces an error message instead of a failed process start.
            if (!File.Exists(chmPath))
            {
                await View.ShowError(L.Text["未找到帮助文档"], "Error");
                return;
            }

            // UseShellExecute makes Windows open the .chm with its associated viewer instead of
            // running it as a program.
            Process.Start(new ProcessStartInfo(chmPath) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            Log.Logger.Error(ex.ToString());
            await View.ShowError(ex.Message, "Error");
        }
    }
    
    [RelayCommand]
    private void OpenQuickHelp()
    {
        var view = Ioc.Default.GetRequiredService<QuickHelpView>();
        view.ShowDialog();
    }
    
    [RelayCommand]
    private void RegCardReader()
    {
        var view = Ioc.Default.GetRequiredService<RegCardReaderView>();
        // The dialog has no owner, a width of 768 and a minimum height of 500.
        view.ShowDialog(null, width: 768, minHeight: 500);
    }

    [RelayCommand]
    private void ReadAuthCard()
    {
        var view = Ioc.Default.GetRequiredService<AuthorizationCardView>();
        view.ShowDialog(null, false, null, 800, null, null, 600);
    }

    [RelayCommand]
    private async Task OpenWebHome()
    {
        // The address comes from the HttpClient's BaseAddress; when that is null, nothing is
        // opened.
        string url = _httpClient.BaseAddress?.AbsoluteUri;
        try
        {
            if (url != null)
            {
                // The first attempt goes through the shell with the "runas" verb; if it throws,
                // the cmd fallback below is used.
                ProcessHelper.Start(new ProcessStartInfo(url) { UseShellExecute = true, Verb = "runas" });
            }
        }
        catch (Exception)
        {
            try
            {
                // The empty quoted argument fills the window-title slot of cmd's start command, so
                // the quoted URL is taken as the target.
                var shell = CmdHelper.ExecuteCmd($"start \"\" \"{url}\"");
                // A non-empty error output from the command is shown to the user.
                if (shell.error.IsNotNullOrEmpty()) await View.ShowError(shell.error, "Error");
            }
            catch (Exception ex)
            {
                await View.ShowError(ex.Message, "Error");
            }
        }
    }

    [RelayCommand]
    private async Task ViewLogging()
    {
        try
        {
            var path = AppContext.BaseDirectory + "\\logs";
            // Opens the logs folder in the shell only if it exists; otherwise the command does
            // nothing.
            if (Path.Exists(path)) Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            Log.Logger.Error(ex.ToString());
            await View.ParentView.ShowError(ex.Message, "Error");
        }
    }

    [RelayCommand]
    private void About()
    {
        var aboutView = Ioc.Default.GetRequiredService<AboutView>();
        aboutView.ShowDialog(View.ParentView);
    }

    [RelayCommand]
    private void AboutSystemInfo()
    {
        var view = Ioc.Default.GetRequiredService<AboutSystemInfoView>();
        view.ShowDialog(View.ParentView);
    }

    [RelayCommand]
    private void ModifyPwd()
    {
        var view = Ioc.Default.GetRequiredService<ChangePasswordView>();
        var viewModel = view.ViewModel.AS<ChangePasswordViewModel>();
        // The user id is filled from the logged-in client and made read-only, so the dialog
        // changes that user's password.
        viewModel.UserId = _clientVar.UserId!;
        viewModel.UserIdIsReadOnly = true;
        view.ShowDialog(View.ParentView);
    }

    [RelayCommand]
    private async Task LockScreen()
    {
        var view = Ioc.Default.GetRequiredService<LockScreenView>();
        var viewModel = view.ViewModel.AS<LockScreenViewModel>();
        viewModel.UserId = _clientVar.UserId!;
        viewModel.UserName = _clientVar.UserName;
        // The tray menu is disabled before the lock view is shown as content over this view.
        var contextMenu = NotifyIconViewBase.Instance?.AS<NotifyIconView>().NotifyIcon.ContextMenuStrip;
        if (contextMenu != null) contextMenu.Enabled = false;
        await View.ShowContent(view, false);
    }

    [RelayCommand]
    private void Logout()
    {
        // The main window is closed with the Logout close type before the login view chosen by
        // LoginViewSelectService is shown.
        View.ParentView.Close(CloseType.Logout);
        var loginView = Ioc.Default.GetRequiredService<LoginViewSelectService>().GetView();
        loginView.Show();
    }

    [RelayCommand]
    private async Task ExitApplication()
    {
        // Any answer other than Yes cancels the exit.
        if (await View.ParentView.ShowAlert(L.Text["是否要退出系统?"], L.Text["提示"]) != System.Windows.Forms.DialogResult.Yes)
            return;
        View.ParentView.Close(CloseType.None);
    }
    
    [RelayCommand]
    private void DownloadSdk()
    {
        var fileDialog = new System.Windows.Forms.SaveFileDialog
        {
            Filter = @"Zip(*.zip)|*.zip",
            Title = @"Download Sdk",
            FileName = "LockSdk",
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
        };
        if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

        // The extension check ignores case: "C:\x\LockSdk" becomes "C:\x\LockSdk.zip", while
        // "a.ZIP" is kept as it is.
        var fileName = fileDialog.FileName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)
            ? fileDialog.FileName
            : fileDialog.FileName + ".zip";
        
        var view = Ioc.Default.GetRequiredService<DownloadSdkView>();
        // The chosen path is passed to the download view model before its dialog opens.
        view.ViewModel.AS<DownloadSdkViewModel>().FileName = fileName;
        view.ShowDialog(this.View.ParentView);
    }
    
    /// <summary>
    /// Exposed as a property so the view can attach the handler; it highlights the pressed Border,
    /// and a sender that is not a Border is passed on as null.
    /// </summary>
    public System.Windows.Input.MouseButtonEventHandler TopViewBorder_OnPreviewMouseDown => (sender, _) =>
    {
        MainViewModel.HighlightBorder(sender as System.Windows.Controls.Border);
    };
}
