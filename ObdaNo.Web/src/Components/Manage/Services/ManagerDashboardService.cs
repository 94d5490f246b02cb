/*
 * Builds a status snapshot of the host and of its three NSSM-managed services, and runs
 * maintenance commands for the management page: service restarts, firewall opening, client install
 * and packaging, opening folders and restarting the app. Every command except snapshot reading
 * goes ahead only when the session service's TryBeginExclusiveOperation succeeds. Otherwise it
 * returns a "busy" result at once instead of waiting. Blocking work (service control, WMI, process
 * and file access) is moved onto the thread pool with Task.Run, while callbacks from the page are
 * awaited before it. Failures become ManagerOperationResult messages rather than exceptions,
 * except in CreateClientPackageAsync.
 */
using ObdaNo.Application.CommonServices;
using ObdaNo.Application.CommonServices.Databases;
using ObdaNo.Web.Components.Manage.Models;
using ObdaNo.Web.Components.Manage.Shared;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Models;
using Serilog;
using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Application.Contracts;
using Application.Contracts.Dtos;

namespace ObdaNo.Web.Components.Manage.Services;

/// <summary>
///     <para>Manager.razor 的需求级服务边界。</para>
///     <para>管理端 UI 只消费视图层可直接使用的数据和操作结果，不直接依赖应用服务或基础设施服务。</para>
/// </summary>
public sealed class ManagerDashboardService
{
    /// <summary>
    ///     核心服务。
    /// </summary>
    private readonly CoreService _coreService;

    /// <summary>
    ///     服务定位与安装访问入口。
    /// </summary>
    private readonly IServerInfoServices _serverInfoServices;

    /// <summary>
    ///     HTTP 客户端。
    /// </summary>
    private readonly HttpClient _httpClient;

    /// <summary>
    ///     客户端安装包服务。
    /// </summary>
    private readonly DownLoadClientService _downLoadClientService;

    /// <summary>
    ///     MySQL 备份恢复服务。
    /// </summary>
    private readonly MySqlService _mySqlService;

    /// <summary>
    ///     通过生命周期计数确保操作连续执行。
    /// </summary>
    private readonly ManagerSessionService _sessionService;

    /// <summary>
    ///     串行化仪表盘快照请求；请求与操作锁之间没有回边，不依赖确认顺序。
    /// </summary>
    private readonly SemaphoreSlim _snapshotLock;

    /// <summary>
    ///     初始化仪表盘服务。
    /// </summary>
    public ManagerDashboardService(
        CoreService coreService,
        IServerInfoServices serverInfoServices,
        HttpClient httpClient,
        DownLoadClientService downLoadClientService,
        MySqlService mySqlService,
        ManagerSessionService sessionService)
    {
        _coreService = coreService;
        _serverInfoServices = serverInfoServices;
        _httpClient = httpClient;
        _downLoadClientService = downLoadClientService;
        _mySqlService = mySqlService;
        _sessionService = sessionService;
        // A one-slot semaphore, so concurrent GetSnapshotAsync calls queue up and build their
        // snapshots one after another.
        _snapshotLock = new(1, 1);
    }

    /// <summary>
    ///     获取仪表盘快照。
    /// </summary>
    public async Task<ManagerDashboardSnapshot> GetSnapshotAsync()
    {
        try
        {
            await _snapshotLock.WaitAsync();
            // The online count is the only awaited network call, so it is fetched before the
            // Task.Run block, which holds only synchronous, blocking reads.
            var onlineCount = await GetOnlineCountAsync();
            return await Task.Run(() =>
            {
                var operatingSystem = GetOperatingSystemDescription();
                var webServiceStatus = NssmHelper.GetServiceStatus("ObdaNo.Web.Service", null);
                var daemonServiceStatus = NssmHelper.GetServiceStatus("ObdaNo.Daemon.Service", null);
                var mySqlServiceStatus = NssmHelper.GetServiceStatus("ObdaNo.Mysql.Service", null);
                var webApiAddresses = _serverInfoServices.GetEntryUrls();
                var webEntryUrls = webApiAddresses
                    .Select(api => $"{api.TrimEnd('/')}/Home")
                    .ToList();
                var webUptime = GetWebServiceUptime();
                // With an empty port list the firewall flag is false and FirewallHelper.CheckPort
                // is never called.
                var managementTickets = _serverInfoServices.GetPorts();
                var persistedFirewallRules = managementTickets.Count > 0 &&
                    FirewallHelper.CheckPort("ObdaNo.Web.Service", managementTickets);

                // The version argument is null when there is no entry assembly or it has no
                // version; the runtime text is the framework description followed by x64 or x86
                // for the current process bitness.
                return new ManagerDashboardSnapshot(
                    operatingSystem,
                    Assembly.GetEntryAssembly()?.GetName().Version?.ToString(),
                    $"{RuntimeInformation.FrameworkDescription} · {(Environment.Is64BitProcess ? "x64" : "x86")}",
                    webApiAddresses,
                    webEntryUrls,
                    webServiceStatus,
                    daemonServiceStatus,
                    mySqlServiceStatus,
                    managementTickets,
                    persistedFirewallRules,
                    onlineCount,
                    webUptime);
            });
        }
        finally
        {
            // Released in finally, so a failing status read does not block later snapshot
            // requests.
            _snapshotLock.Release();
        }
    }

    /// <summary>
    ///     重启 Web 服务。
    /// </summary>
    public Task<ManagerOperationResult> RestartWebServiceAsync() =>
        RestartServiceAsync("ObdaNo.Web.Service",
            () => _coreService.StartWebService(null));

    /// <summary>
    ///     重启守护服务。
    /// </summary>
    public Task<ManagerOperationResult> RestartDaemonServiceAsync() =>
        RestartServiceAsync("ObdaNo.Daemon.Service",
            () => _coreService.StartDaemonService(null));

    /// <summary>
    ///     重启数据库服务。
    /// </summary>
    public Task<ManagerOperationResult> RestartDatabaseServiceAsync() =>
        RestartServiceAsync("ObdaNo.Mysql.Service",
            () => _coreService.StartMySqlService(null));

    /// <summary>
    ///     启动服务：若服务已运行则先停止再启动。
    /// </summary>
    private async Task<ManagerOperationResult> RestartServiceAsync(
        string serviceName,
        Action startAction)
    {
        // Stop-then-start runs inside RunOperationAsync, so a failed stop becomes a failure result
        // carrying NssmHelper's stop message, and startAction never runs.
        var operationResult = await RunOperationAsync(() =>
        {
            var currentStatus = NssmHelper.GetServiceStatus(serviceName, _mySqlService.MysqlNssm);
            if (currentStatus == ServiceStatusEnum.Running)
            {
                if (!NssmHelper.StopService(serviceName, out var stopMessage, _mySqlService.MysqlNssm))
                {
                    throw new InvalidOperationException(stopMessage);
                }
            }

            // startAction is the CoreService Start call chosen by the public wrapper; any
            // exception it throws also becomes a failure result.
            startAction();
        });

        if (!operationResult.Succeeded)
        {
            return operationResult;
        }

        // Polls up to five times, one second apart, after the exclusive operation has already
        // ended; Running or Pending on any poll counts as success, so a service still not up after
        // about five seconds yields the generic failure.
        for (var attempt = 0; attempt < 5; attempt++)
        {
            await Task.Delay(1000);
            var status = NssmHelper.GetServiceStatus(serviceName, _mySqlService.MysqlNssm);
            if (status is ServiceStatusEnum.Running or ServiceStatusEnum.Pending)
            {
                return operationResult;
            }
        }

        return ManagerOperationResult.Failure(L.Text["操作失败"]);
    }

    /// <summary>
    ///     开放防火墙服务端口。
    /// </summary>
    public async Task<ManagerOperationResult> OpenFirewallPortAsync()
    {
        // A successful call is followed by a check that the firewall rule exists for the
        // configured ports; no ports or a failed check turns the result into the generic failure.
        var operationResult = await RunOperationAsync(() => _coreService.OpenServicesFirewallPort(null));
        if (!operationResult.Succeeded)
        {
            return operationResult;
        }

        var tickets = _serverInfoServices.GetPorts();
        var persisted = tickets.Count > 0 &&
            FirewallHelper.CheckPort("ObdaNo.Web.Service", tickets);
        return persisted
            ? operationResult
            : ManagerOperationResult.Failure(L.Text["操作失败"]);
    }

    /// <summary>
    ///     安装或升级客户端。
    /// </summary>
    public async Task<ManagerOperationResult> InstallClientAsync()
    {
        return await RunOperationAsync(() =>
        {
            // Makes sure the client zip exists before the installer is launched; the returned path
            // is not used here.
            _downLoadClientService.CreateOrGetZip();

            // Setup.exe is preferred, and Setup\obdaNo.msi is tried only when it is missing; if
            // neither exists, the FileNotFoundException's localized message becomes the failure
            // text.
            var installerDirectory = Path.Combine(AppContext.BaseDirectory, "Resources", "obdaNo");
            var installerPath = Path.Combine(installerDirectory, "Setup.exe");
            if (!File.Exists(installerPath))
            {
                installerPath = Path.Combine(installerDirectory, "Setup", "obdaNo.msi");
            }

            if (!File.Exists(installerPath))
            {
                throw new FileNotFoundException(L.Text["未找到安装包，请联系管理员。"], installerPath);
            }

            // Launched through the shell, with the current UI language code appended to "Lang." as
            // the only argument.
            var process = ProcessHelper.Start(new ProcessStartInfo(installerPath)
            {
                Arguments = $"Lang.{L.LanguageCode}",
                UseShellExecute = true
            });
            // A null process counts as failure; otherwise its window is brought to the front.
            if (process is null)
            {
                throw new InvalidOperationException(L.Text["操作失败"]);
            }

            ProcessHelper.ActivateWindow(process);
        });
    }

    /// <summary>
    ///     创建客户端压缩包并返回 UI 可下载的地址。
    /// </summary>
    public async Task<ManagerClientPackage> CreateClientPackageAsync()
    {
        // Unlike RunOperationAsync, a busy gate throws InvalidOperationException here instead of
        // returning a result, so callers must catch it; the operation token is still disposed by
        // the using.
        using var operation = _sessionService.BeginOperation();
        if (!_sessionService.TryBeginExclusiveOperation())
        {
            throw new InvalidOperationException(L.Text["当前正在执行其他操作，请稍后再试"]);
        }

        try
        {
            // Creating the zip can block, so it runs on the thread pool.
            var packagePath = await Task.Run(() => _downLoadClientService.CreateOrGetZip());
            var wwwrootDirectory = Path.Combine(AppContext.BaseDirectory, "wwwroot");
            // The path is made relative to wwwroot with forward slashes so it can serve as a URL;
            // a result starting with ".." means the zip lies outside wwwroot, and it is refused.
            var relativePath = Path.GetRelativePath(wwwrootDirectory, packagePath)
                .Replace('\\', '/');
            if (relativePath.StartsWith("..", StringComparison.Ordinal))
            {
                throw new InvalidOperationException(L.Text["下载失败"]);
            }

            // The random v query gives each call a distinct URL, e.g. wwwroot\Temps\client.zip
            // becomes "/Temps/client.zip?v=" followed by 32 hex digits.
            return new ManagerClientPackage(
                Path.GetFileName(packagePath),
                $"/{relativePath}?v={Guid.NewGuid():N}");
        }
        finally
        {
            // Reached only after TryBeginExclusiveOperation succeeded, because the busy case
            // throws before the try.
            _sessionService.EndExclusiveOperation();
        }
    }

    /// <summary>
    ///     打开数据库备份文件夹。
    /// </summary>
    public Task<ManagerOperationResult> OpenDatabaseBackupFolderAsync() =>
        RunOperationAsync(() => _coreService.ViewDbBackUpFiles(null));

    /// <summary>
    ///     打开日志文件夹。
    /// </summary>
    public Task<ManagerOperationResult> OpenLogFolderAsync()
    {
        // Writes the runtime information to the log before the folder is opened.
        Log.Information(DotnetRuntimeHelper.GetRuntimeInfo());
        return RunOperationAsync(() => _coreService.ViewSystemLog(null));
    }

    /// <summary>
    ///     重启当前应用前先释放当前会话操作。
    /// </summary>
    public Task<ManagerOperationResult> RestartApplicationAsync(Func<Task> beforeRestart) =>
        RunOperationAsync(_sessionService.RestartApplication, beforeRestart);

    /// <summary>
    ///     执行需要当前页面释放资源后才能继续的操作。
    /// </summary>
    private async Task<ManagerOperationResult> RunOperationAsync(
        Action action,
        Func<Task>? beforeAction = null)
    {
        // Each command holds an operation token for its whole run, disposed on return; the
        // exclusive gate is then tried without waiting.
        using var operation = _sessionService.BeginOperation();
        if (!_sessionService.TryBeginExclusiveOperation())
        {
            return ManagerOperationResult.Failure(L.Text["当前正在执行其他操作，请稍后再试"]);
        }

        try
        {
            // beforeAction is awaited on the caller's context, after the gate is held and before
            // the action, so the page can release its resources first; if it throws, the action is
            // skipped and its message becomes the failure.
            if (beforeAction is not null)
            {
                await beforeAction();
            }

            // The wrapped calls block, so the action runs on the thread pool.
            await Task.Run(action);
            return ManagerOperationResult.Success(L.Text["操作成功"]);
        }
        catch (Exception ex)
        {
            // Any exception, including one from beforeAction, becomes a failure carrying only its
            // message; nothing is logged here.
            return ManagerOperationResult.Failure(ex.Message);
        }
        finally
        {
            // Runs only when the gate was obtained, because the busy path returns before the try.
            _sessionService.EndExclusiveOperation();
        }
    }

    /// <summary>
    ///     Web 服务统计接口仅保留给业务兼容使用；仪表盘只显示实际拥有的员工会话数。
    /// </summary>
    private async Task<int> GetOnlineCountAsync()
    {
        try
        {
            // Posts with a null body to the Web service's online-count endpoint, with a
            // five-second timeout.
            var url = _serverInfoServices.GetEntryUrl() + "/Api/Employees/OnlineCount";
            using var cancellation = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            var result = await _httpClient.PostFromJsonAsync<ResultDto<int>>(url, null, cancellation.Token);
            // A null result, null Data, a timeout or any other exception all give 0, so the
            // dashboard cannot tell "nobody online" from "count unavailable".
            return result?.Data ?? 0;
        }
        catch (Exception)
        {
            return 0;
        }
    }

    /// <summary>
    ///     读取本机操作系统产品名称；读取失败时仅使用 .NET 运行时提供的通用描述。
    /// </summary>
    private static string GetOperatingSystemDescription()
    {
        try
        {
            // Asks WMI for the operating system caption with a five-second timeout and returns the
            // first non-blank one; no row, a blank caption or any WMI error falls back to
            // RuntimeInformation.OSDescription.
            using var searcher = new ManagementObjectSearcher(
                "SELECT Caption FROM Win32_OperatingSystem");
            searcher.Options.Timeout = TimeSpan.FromSeconds(5);
            foreach (ManagementBaseObject entry in searcher.Get())
            {
                var caption = entry["Caption"]?.ToString();
                if (!string.IsNullOrWhiteSpace(caption))
                {
                    return caption;
                }
            }
        }
        catch
        {
        }

        return RuntimeInformation.OSDescription;
    }

    /// <summary>
    ///     读取当前 Web 服务进程已运行时间，避免把配置文件写入时间误认为启动时间。
    /// </summary>
    private static TimeSpan? GetWebServiceUptime()
    {
        try
        {
            // Looks for other running processes with the same executable name as this one,
            // skipping the current process and those that have exited.
            var processName = Path.GetFileNameWithoutExtension(Environment.ProcessPath);
            if (string.IsNullOrWhiteSpace(processName))
            {
                return null;
            }

            foreach (var process in Process.GetProcessesByName(processName))
            {
                using (process)
                {
                    try
                    {
                        // Per-process errors, such as being denied StartTime, are swallowed, and
                        // the next candidate is tried.
                        if (process.Id == Environment.ProcessId || process.HasExited)
                        {
                            continue;
                        }

                        // Uptime is local now minus the first matching process's start time, e.g.
                        // a process started 90 minutes ago gives 01:30:00; with no match the
                        // result is null.
                        return DateTime.Now - process.StartTime;
                    }
                    catch
                    {
                    }
                }
            }
        }
        catch
        {
        }

        return null;
    }
}
