/*
 * Backs the tray icon's menu commands, which act on the main window reached through the
 * NotifyIconView. Exit asks for confirmation on that window and closes the app only on Yes. The
 * other commands reopen the window, open the server's web home or the log folder in the shell,
 * start a manual update check, or switch render mode. Shell failures are logged and shown as an
 * error on the main window.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.Mains;
using Furion.Localization;
using Infrastructure.Shared.Models;
using Serilog;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.Services;
using WinWpf.Shared.Views.Base;
using WinWpf.Shared.ViewModels.Base;
using Application = System.Windows.Application;

namespace ObdaNo.Shared.ViewModels.Mains;

public partial class NotifyIconViewModel(System.Net.Http.HttpClient httpClient) : NotifyIconViewModelBase
{
    private readonly System.Net.Http.HttpClient httpClient = httpClient;

    public ViewBase GetMainView() => (ViewBase)View.AS<NotifyIconView>().MainView;

    [RelayCommand]
    private async Task ExitApplication()
    {
        // The window is brought forward first so the confirmation appears over a visible window,
        // even when it was hidden to the tray.
        OpenMainView();

        DialogResult result = await GetMainView().ShowAlert(L.Text["是否要退出系统?"], L.Text["提示"]);

        if (result != DialogResult.Yes)
        {
            return;
        }

        GetMainView().Close(CloseType.App);
    }

    [RelayCommand]
    public void OpenMainView()
    {
        ViewBase mainView = GetMainView();
        // Runs on the window's dispatcher so it works when invoked from a non-UI thread. A hidden
        // window is shown, a minimized one restored, and the window is then focused.
        mainView.Dispatcher.Invoke(() =>
        {
            if (mainView.Visibility == Visibility.Hidden)
            {
                mainView.Show();
            }

            if (mainView.WindowState == WindowState.Minimized)
            {
                mainView.WindowState = WindowState.Normal;
            }

            mainView.Focus();
        });
    }

    [RelayCommand]
    private async Task OpenWebHome()
    {
        try
        {
            // With no BaseAddress configured, nothing opens.
            string? url = httpClient.BaseAddress?.AbsoluteUri;
            if (url != null)
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
        }
        catch (Exception ex)
        {
            Log.Logger.Error(ex.ToString());
            await GetMainView().ShowError(ex.Message, "Error");
        }
    }

    [RelayCommand]
    private async Task ViewLogging()
    {
        try
        {
            // A missing logs folder is skipped silently.
            string logFilePath = AppContext.BaseDirectory + "\\logs";

            if (System.IO.Path.Exists(logFilePath))
            {
                Process.Start(new ProcessStartInfo(logFilePath) { UseShellExecute = true });
            }
        }
        catch (Exception ex)
        {
            Log.Logger.Error(ex.ToString());
            await GetMainView().ShowError(ex.Message, "Error");
        }
    }

    [RelayCommand]
    private async Task CheckUpdate()
    {
        OpenMainView();
        // The update service is resolved from the Ioc container on each call.
        await Ioc.Default.GetRequiredService<AutoUpdatorService>().CheckUpdate(CheckUpdateMode.ManualCheck);
    }

    [RelayCommand]
    private void ToggleRenderMode(ToolStripMenuItem hardwareRenderMenuItem)
    {
        RenderModeService renderModeService = Ioc.Default.GetRequiredService<RenderModeService>();

        // Checked为true表示硬件加速，false表示软件渲染
        hardwareRenderMenuItem.Checked = renderModeService.ToggleRenderMode();
    }
}
