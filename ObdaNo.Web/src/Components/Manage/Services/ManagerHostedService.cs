/*
 * Starts the management side when the host starts. It clears leftover migration uploads and opens
 * a named pipe whose incoming messages are shown as errors on the page. It then initializes the
 * core service and starts the Web service on a background task. The initialization state is marked
 * complete in every outcome, so waiting UI can go on even after a failure, which is reported
 * through the notification queue. Stopping does nothing.
 */
using ObdaNo.Application.CommonServices;
using ObdaNo.Web.Components.Manage.Models;
using Infrastructure.Shared.Helpers;
using Microsoft.Extensions.Hosting;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ObdaNo.Web.Components.Manage.Services;

/// <summary>
///     管理端启动服务；仅负责触发初始化，不包含 Manager.razor 的业务命令。
/// </summary>
public sealed class ManagerHostedService : IHostedService
{
    /// <summary>
    ///     核心服务。
    /// </summary>
    private readonly CoreService _coreService;

    /// <summary>
    ///     初始化状态。
    /// </summary>
    private readonly ManagerInitializationState _initializationState;

    /// <summary>
    ///     通知服务。
    /// </summary>
    private readonly ManagerNotificationService _notificationService;

    /// <summary>
    ///     会话跟踪器。
    /// </summary>
    private readonly ManagerSessionService _sessionTracker;

    /// <summary>
    ///     初始化启动服务。
    /// </summary>
    public ManagerHostedService(
        CoreService coreService,
        ManagerInitializationState initializationState,
        ManagerNotificationService notificationService,
        ManagerSessionService sessionTracker)
    {
        _coreService = coreService;
        _initializationState = initializationState;
        _notificationService = notificationService;
        _sessionTracker = sessionTracker;
    }

    /// <summary>
    ///     启动托管服务。
    /// </summary>
    public Task StartAsync(CancellationToken cancellationToken)
    {
        Log.Information("ObdaNo.Web.UI starting********************************************************");
        ManagerMigrationService.CleanupStaleFiles();
        // Each pipe message is queued as a page error; PublishError drops blank ones.
        SingleAppHelper.StartNamedPipeServer("ObdaNo.Web.Service", message =>
        {
            _notificationService.PublishError(message);
        });

        // 避免 Hosted Service 启动阻塞 Web 服务宿主。
        _ = Task.Run(InitializeAndStartWebServiceAsync);
        Log.Information("ObdaNo.Web.UI started");
        return Task.CompletedTask;
    }

    /// <summary>
    ///     停止托管服务。
    /// </summary>
    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    ///     执行初始化和启动，完成后标记初始化完成。
    /// </summary>
    private Task InitializeAndStartWebServiceAsync()
    {
        // An operation token is held for the whole initialization and released on return.
        using var operationToken = _sessionTracker.BeginOperation();
        try
        {
            _coreService.Init();

            var args = Environment.GetCommandLineArgs();
            // When the last command-line argument is "/InstallFinished", the Web service is
            // stopped before being started again.
            if (args is { Length: >= 1 } &&
                args[^1] == "/InstallFinished")
            {
                Log.Information("正在清除相关服务...");
                NssmHelper.StopWebService();
            }

            _coreService.StartWebService(null);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "初始化系统管理端或启动 Web 服务失败");
            // The failure is both logged and queued, so the page shows the message once it drains
            // the notification queue.
            _notificationService.PublishError(ex.Message);
        }
        finally
        {
            // Runs on success and on failure alike, so anything waiting on the initialization
            // state is released.
            _initializationState.Complete();
        }

        return Task.CompletedTask;
    }
}
