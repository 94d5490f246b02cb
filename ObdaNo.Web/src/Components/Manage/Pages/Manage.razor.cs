/*
 * A Blazor page at /manage that waits for system initialization, loads a dashboard snapshot of
 * service states and URLs, and then reloads it every five seconds in a background loop until the
 * page is disposed. All reloads go through one semaphore, so the timer loop, the manual refresh
 * button and the refresh after an operation never overlap. Before each snapshot load, errors
 * queued in the notification service are shown. Service actions run through ExecuteAsync, which
 * uses IsLoading as a busy guard, shows the result as a snackbar and then refreshes. Disposal sets
 * a flag, cancels the shared token, waits for the loop and any refresh in progress, and only then
 * disposes the token and the lock.
 */
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Models;
using ObdaNo.Web.Components.Manage.Models;
using ObdaNo.Web.Components.Manage.Services;
using ObdaNo.Web.Components.Manage.Shared;
using Masa.Blazor;
using Masa.Blazor.Popup;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace ObdaNo.Web.Components.Manage.Pages;

[Layout(typeof(ObdaNo.Web.Components.Manage.Layout.ManageLayout))]
[Route("/manage")]
public partial class Manage : ManageComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Shared by the timer wait in the loop and the lock wait in RefreshAsync, so a single cancel
    /// in DisposeAsync stops both.
    /// </summary>
    private readonly CancellationTokenSource _refreshCancellation = new();
    /// <summary>
    /// Single-slot lock: at most one RefreshAsync at a time drains notifications and replaces
    /// _snapshot and the selections.
    /// </summary>
    private readonly SemaphoreSlim _refreshLock = new(1, 1);
    /// <summary>
    /// Kept so DisposeAsync can await the loop before it disposes the token and the lock that the
    /// loop uses.
    /// </summary>
    private Task? _refreshLoop;
    /// <summary>
    /// Stays null until the first successful refresh.
    /// </summary>
    private ManagerDashboardSnapshot? _snapshot;
    private string BusyText { get; set; } = string.Empty;
    /// <summary>
    /// Kept across refreshes and reset by RefreshAsync when the new snapshot no longer lists it.
    /// </summary>
    private string? _selectedWebApi;
    private string? _selectedClientUrl;
    /// <summary>
    /// Checked after awaits because the page can be disposed while a call is pending; DisposeAsync
    /// sets it before anything else.
    /// </summary>
    private bool _disposed;

    [Inject]
    public required IJSRuntime JS { get; set; }
    [Inject]
    public required ManagerDashboardService DashboardService { get; set; }
    [Inject]
    public required ManagerInitializationState InitializationState { get; set; }
    [Inject]
    public required ManagerNotificationService NotificationService { get; set; }
    [Inject]
    public required ManagerUpdateService UpdateService { get; set; }
    [Inject]
    public required ManagerSessionService SessionService { get; set; }
    [Inject]
    public required IPopupService PopupService { get; set; }

    protected override async Task OnInitializedAsync()
    {
        ManageHelper.MarkManagerPageOpened();
        try
        {
            // The overlay covers both initialization and the first refresh; the finally clears it
            // even if either throws or the page is disposed early.
            ShowLoading(L.Text["正在初始化系统..."]);
            // If the page is disposed during this wait, it returns before any refresh or loop
            // starts.
            await InitializationState.Completion;
            if (_disposed) return;

            await RefreshAsync(showError: true);
            if (_disposed) return;

            // Not awaited here: the loop runs for the page's lifetime and is awaited only in
            // DisposeAsync.
            _refreshLoop = RefreshLoopAsync();
        }
        finally
        {
            CloseLoading();
        }
    }

    private void ShowLoading(string msg = "Loading...")
    {
        IsLoading = true;
        BusyText = msg;
    }

    private void CloseLoading()
    {
        IsLoading = false;
        BusyText = string.Empty;
    }

    private async Task RefreshLoopAsync()
    {
        // WaitForNextTickAsync throws OperationCanceledException once the token is cancelled, and
        // the catch below ends the loop.
        using var timer = new PeriodicTimer(TimeSpan.FromSeconds(5));
        try
        {
            while (await timer.WaitForNextTickAsync(_refreshCancellation.Token))
            {
                // Timer continuations do not run on the component's dispatcher, so the refresh and
                // StateHasChanged are marshalled onto it.
                await InvokeAsync(async () =>
                {
                    if (_disposed)
                    {
                        return;
                    }

                    // Errors are not shown so that a persistent failure does not raise a snackbar
                    // every five seconds; queued notification errors still appear.
                    await RefreshAsync(showError: false);

                    if (_disposed)
                    {
                        return;
                    }

                    // A timer-driven change is not a UI event, so Blazor would not re-render
                    // without this call.
                    StateHasChanged();
                });
            }
        }
        catch (OperationCanceledException)
        {
            // 页面被释放时停止自动刷新。
        }
    }

    private async Task ManuRefreshAsync()
    {
        // A snackbar appears only on success; on failure RefreshAsync has already shown the error.
        if (await this.RefreshAsync(showError: true))
            await PopupService.EnqueueSnackbarAsync(L.Text["刷新成功"], AlertTypes.Info);
    }

    private async Task<bool> RefreshAsync(bool showError)
    {
        if (_disposed)
        {
            return false;
        }

        // The finally releases only a slot that was actually taken; if the wait is cancelled, this
        // stays false and nothing is released.
        var lockTaken = false;
        try
        {
            await _refreshLock.WaitAsync(_refreshCancellation.Token);
            lockTaken = true;

            // Drains every queued error, one failure snackbar each, before the snapshot is
            // fetched.
            while (NotificationService.TryTakeError(out var error))
            {
                await ShowOperationResultAsync(ManagerOperationResult.Failure(error));
            }

            _snapshot = await DashboardService.GetSnapshotAsync();

            // Keeps the user's choice while it is still listed; otherwise it falls back to the
            // first URL, or to null when the list is empty.
            if (_selectedWebApi == null || !_snapshot.WebApiUrls.Contains(_selectedWebApi))
            {
                _selectedWebApi = _snapshot.WebApiUrls.FirstOrDefault();
            }

            if (_selectedClientUrl == null || !_snapshot.ClientUrls.Contains(_selectedClientUrl))
            {
                _selectedClientUrl = _snapshot.ClientUrls.FirstOrDefault();
            }

            return true;
        }
        catch (OperationCanceledException) when (_refreshCancellation.IsCancellationRequested)
        {
            return false;
        }
        catch (Exception ex)
        {
            // Background refreshes pass false, so their exceptions are swallowed without a
            // message.
            if (showError)
                await ShowOperationResultAsync(ManagerOperationResult.Failure(ex.Message));
            return false;
        }
        finally
        {
            if (lockTaken)
            {
                _refreshLock.Release();
            }
        }
    }

    private void OpenMigrationPage()
    {
        // The false argument means no forced reload, so navigation stays inside the Blazor app.
        this.Navigation.NavigateTo("/manage/migrate-old-data", false);
    }

    private Task RestartWebServiceAsync()
        => ExecuteAsync(DashboardService.RestartWebServiceAsync, L.Text["正在重启Web服务..."]);

    private Task RestartDaemonServiceAsync()
        => ExecuteAsync(DashboardService.RestartDaemonServiceAsync, L.Text["正在重启后台守护服务..."]);

    private Task RestartDatabaseServiceAsync()
        => ExecuteAsync(DashboardService.RestartDatabaseServiceAsync, L.Text["正在重启数据库服务..."]);

    private Task OpenFirewallPortAsync()
        => ExecuteAsync(DashboardService.OpenFirewallPortAsync, L.Text["正在打开..."]);

    private Task InstallClientAsync()
        => ExecuteAsync(DashboardService.InstallClientAsync, L.Text["正在安装客户端..."]);

    private async Task DownloadClientAsync()
    {
        // IsLoading doubles as a busy flag, so a click while any operation is running is ignored.
        if (IsLoading)
        {
            return;
        }

        try
        {
            ShowLoading(L.Text["正在下载客户端..."]);
            var package = await DashboardService.CreateClientPackageAsync();
            // If the page is disposed while the package is being created, the JS call is skipped;
            // the finally still clears the overlay.
            if (_disposed) return;

            await JS.InvokeVoidAsync("obdanoManager.downloadFile", package.FileName, package.Url);
            await PopupService.EnqueueSnackbarAsync(L.Text["已开始下载"], AlertTypes.Info);
        }
        catch (Exception ex)
        {
            await ShowOperationResultAsync(ManagerOperationResult.Failure(ex.Message));
        }
        finally
        {
            CloseLoading();
        }
    }

    private Task OpenDatabaseBackupFolderAsync()
        => ExecuteAsync(DashboardService.OpenDatabaseBackupFolderAsync, L.Text["正在打开数据库备份文件..."]);

    private Task OpenLogFolderAsync()
        => ExecuteAsync(DashboardService.OpenLogFolderAsync, L.Text["正在打开日志文件..."]);

    private Task CheckUpdateAsync()
    {
        // Progress<T> posts reports to the context captured here, so UpdateBusyText runs on the
        // component's context and may call StateHasChanged.
        var progress = new Progress<string>(UpdateBusyText);
        return ExecuteAsync(() => UpdateService.CheckUpdateAsync(progress), L.Text["正在检查更新..."]);
    }

    private async Task RestartApplicationAsync()
    {
        if (!await ConfirmAsync(L.Text["是否要重启应用程序?"]))
        {
            return;
        }

        // The restart page callback is passed down, so the service decides when the browser is
        // switched to it.
        await ExecuteAsync(() => DashboardService.RestartApplicationAsync(ShowRestartPageAsync), L.Text["正在重启应用..."]);
    }

    private async Task ShowRestartPageAsync()
    {
        try
        {
            await JS.InvokeVoidAsync("obdanoManager.showExitPage", L.Text["重启应用"], L.Text["应用程序正在重启，请稍候..."], L.LanguageCode);
        }
        catch (Exception)
        {
            // 重启完成前连接被释放是预期行为。
        }
    }

    private async Task ExitManagerAsync()
    {
        if (!await ConfirmAsync(L.Text["是否要退出应用程序?"]))
        {
            return;
        }

        // Exit only begins shutdown; do not wait for it or dispose this page.
        SessionService.RequestShutdown();
        try
        {
            // This runs after the shutdown request, so a failed JS call cannot stop the exit.
            await JS.InvokeVoidAsync(
                "obdanoManager.showExitPage",
                L.Text["系统管理已退出"],
                L.Text["后台服务不会受到影响，您可以安全关闭此页面。"],
                L.LanguageCode);
        }
        catch (Exception)
        {
            // 页面可能已经离线，这不影响后台继续退出。
        }
    }

    /// <summary>
    /// Resolves to the user's choice; callers continue only on true.
    /// </summary>
    private Task<bool> ConfirmAsync(string content)
        => PopupService.ConfirmAsync(options =>
        {
            options.Title = L.Text["提示"];
            options.Content = content;
            options.OkText = L.Text["确定"];
            options.CancelText = L.Text["取消"];
            options.Type = AlertTypes.Warning;
        });

    private async Task ExecuteAsync(Func<Task<ManagerOperationResult>> operation, string busyText)
    {
        // A second operation is dropped rather than queued while the overlay is showing.
        if (IsLoading)
        {
            return;
        }

        try
        {
            this.ShowLoading(busyText);
            // Failures the operation returns are reported as-is; a thrown exception is turned into
            // a failure snackbar by the catch.
            var result = await operation();
            await ShowOperationResultAsync(result);
            // Reloads the cards so they show the new service state; refresh errors are not shown
            // here, so the operation's own message is not buried.
            await RefreshAsync(showError: false);
        }
        catch (Exception ex)
        {
            await ShowOperationResultAsync(ManagerOperationResult.Failure(ex.Message));
        }
        finally
        {
            this.CloseLoading();
        }
    }

    private async Task ShowOperationResultAsync(ManagerOperationResult result)
    {
        if (_disposed)
        {
            return;
        }

        // Example: a blank Detail with Succeeded true shows the generic success text, while a
        // non-blank Detail is shown as-is whatever the outcome.
        var message = string.IsNullOrWhiteSpace(result.Detail)
            ? result.Succeeded ? L.Text["操作成功"] : L.Text["操作失败"]
            : result.Detail;
        await PopupService.EnqueueSnackbarAsync(
            message,
            result.Succeeded ? AlertTypes.Info : AlertTypes.Error);
    }

    private async Task CopyAsync(string? value)
    {
        // Null or empty values are ignored without a message.
        if (string.IsNullOrEmpty(value))
        {
            return;
        }

        try
        {
            await JS.InvokeVoidAsync("obdanoManager.copyText", value);
            await PopupService.EnqueueSnackbarAsync(L.Text["复制成功"], AlertTypes.Info);
        }
        catch (Exception ex)
        {
            await ShowOperationResultAsync(ManagerOperationResult.Failure(ex.Message));
        }
    }

    private void UpdateBusyText(string text)
    {
        if (_disposed)
        {
            return;
        }

        BusyText = text;
        StateHasChanged();
    }

    /// <summary>
    /// Starting and Stopping map to warning; every other non-Running state, such as Stopped, Paused
    /// or NotInstalled, maps to error.
    /// </summary>
    private static string GetStatusCardClass(ServiceStatusEnum state) => state switch
    {
        ServiceStatusEnum.Running => "is-success",
        ServiceStatusEnum.Starting or ServiceStatusEnum.Stopping => "is-warning",
        _ => "is-error"
    };

    private static string GetStatusChipClass(ServiceStatusEnum state) => state switch
    {
        ServiceStatusEnum.Running => "manage-status-chip--success",
        ServiceStatusEnum.Starting or ServiceStatusEnum.Stopping => "manage-status-chip--warning",
        _ => "manage-status-chip--error"
    };

    private static string GetStatusDotClass(ServiceStatusEnum state) => state switch
    {
        ServiceStatusEnum.Running => "is-success",
        ServiceStatusEnum.Starting or ServiceStatusEnum.Stopping => "is-warning",
        _ => "is-error"
    };

    /// <summary>
    /// Every state except Running gets the abnormal label, including Starting.
    /// </summary>
    private static string GetHealthText(ServiceStatusEnum state) => state == ServiceStatusEnum.Running
        ? L.Text["正常"]
        : L.Text["异常"];

    /// <summary>
    /// A service that is not running is offered start instead of restart.
    /// </summary>
    private static string GetServiceActionText(ServiceStatusEnum state) => state == ServiceStatusEnum.Running
        ? L.Text["重启"]
        : L.Text["启动"];

    private static string GetStatusIcon(ServiceStatusEnum state) => state switch
    {
        ServiceStatusEnum.Running => "mdi-check-circle-outline",
        ServiceStatusEnum.Starting or ServiceStatusEnum.Stopping => "mdi-progress-clock",
        _ => "mdi-alert-circle-outline"
    };

    private static string GetStatusText(ServiceStatusEnum state) => state switch
    {
        ServiceStatusEnum.NotInstalled => L.Text["未安装"],
        ServiceStatusEnum.Stopped => L.Text["已停止"],
        ServiceStatusEnum.Running => L.Text["运行中"],
        ServiceStatusEnum.Paused => L.Text["已暂停"],
        ServiceStatusEnum.Stopping => L.Text["正在停止"],
        ServiceStatusEnum.Starting => L.Text["正在启动"],
        _ => L.Text["未知状态"]
    };

    /// <summary>
    /// 汇总 Web、守护和数据库服务的状态：(文字, 标签样式, 图标)。有任一服务既未运行也不在启动/停止中即为异常。
    /// </summary>
    private static (string, string, string) GetSystemStatus(ManagerDashboardSnapshot snapshot)
    {
        ServiceStatusEnum[] states = [snapshot.WebService, snapshot.DaemonService, snapshot.DatabaseService];
        // Example: Running, Starting, Running passes the check and the first non-Running state,
        // Starting, is chosen; Running, Stopped, Running gives UnknownError; all Running falls to
        // the default, Running.
        var state = states.Any(s => s is not (ServiceStatusEnum.Running or ServiceStatusEnum.Starting or ServiceStatusEnum.Stopping))
            ? ServiceStatusEnum.UnknownError
            : states.FirstOrDefault(s => s != ServiceStatusEnum.Running, ServiceStatusEnum.Running);
        // Transitional states show their own name; Running and UnknownError show the healthy or
        // abnormal label.
        var text = state is ServiceStatusEnum.Starting or ServiceStatusEnum.Stopping ? GetStatusText(state) : GetHealthText(state);
        return (text, GetStatusChipClass(state), GetStatusIcon(state));
    }

    private string FormatUptime(TimeSpan? uptime)
    {
        if (uptime == null)
        {
            return L.Text["未知"];
        }
        var value = uptime.Value;
        // Example: 1 day 3 hours 20 minutes shows as "1 day 3 hours"; the minutes are dropped.
        if (value.TotalDays >= 1)
        {
            return $"{value.Days} {L.Text["天"]} {value.Hours} {L.Text["小时"]}";
        }
        if (value.TotalHours >= 1)
        {
            return $"{value.Hours} {L.Text["小时"]} {value.Minutes} {L.Text["分钟"]}";
        }
        // Below one hour at least one minute is shown, so 30 seconds reads as 1 minute.
        return $"{Math.Max(1, value.Minutes)} {L.Text["分钟"]}";
    }

    public async ValueTask DisposeAsync()
    {
        // Set before the cancel so callbacks that are already running skip UI work and snackbars.
        _disposed = true;
        // Cancels the timer wait and any RefreshAsync waiting on the lock.
        await _refreshCancellation.CancelAsync();

        if (_refreshLoop != null)
        {
            try
            {
                await _refreshLoop;
            }
            catch (OperationCanceledException)
            {
                // 页面释放时忽略取消异常。
            }
        }

        // 等待当前刷新操作自然结束。锁对象不能提前释放，否则正常完成的
        // 后台刷新仍会再次访问 WaitAsync 或 Release。
        await _refreshLock.WaitAsync();
        _refreshLock.Release();

        // Disposed only after the loop and the lock are settled, because both of them wait on this
        // token.
        _refreshCancellation.Dispose();
        _refreshLock.Dispose();
        GC.SuppressFinalize(this);
    }
}
