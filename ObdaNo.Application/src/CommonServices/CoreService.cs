/*
 * Manages the Windows services around the application through NssmHelper. It installs and starts
 * the web and daemon services, opens the web service's firewall ports, and hands MySQL work to
 * MySqlService. It also opens the log and backup folders in the shell, runs the update check, and
 * restarts or exits the process. Every NssmHelper call except CheckServiceIsValid and
 * GetServiceApplicationPath passes _mySqlServices.MysqlNssm. On Windows,
 * WebServiceHostedService.StartAsync calls Init, OpenServicesFirewallPort, StartDaemonService and
 * StartMySqlService in that order. Most of the UI-facing methods ignore their view argument.
 */
using System;
using System.Diagnostics;
using System.IO;
using AutoUpdaterDotNET;
using Furion.DependencyInjection;
using Infrastructure.Shared.Helpers;
using Microsoft.Extensions.Hosting;
using Serilog;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Application.CommonServices
{
    public class CoreService : ISingleton
    {
        private const string WebServiceName = "ObdaNo.Web.Service";
        private const string DaemonServiceName = "ObdaNo.Daemon.Service";
        /// <summary>
        /// Passed as the program arguments when either service is installed, so the installed
        /// executable is started with "/type=service".
        /// </summary>
        private const string ServiceParameters = "/type=service";

        private readonly IHostApplicationLifetime _hostApplicationLifetime;
        private readonly global::Application.Contracts.IServerInfoServices _serverIpPortServices;
        private readonly ObdaNo.Application.CommonServices.Databases.MySqlService _mySqlServices;
        private readonly FirewallService _firewallService;
        private readonly global::Application.AutoUpdatorServices _autoUpdatorService;
        /// <summary>
        /// Re-entry guard for StartWebService: a second call made while one is still running
        /// returns at once, and the finally block clears the flag on every exit path.
        /// </summary>
        private bool _isStartingWebService = false;

        public CoreService(IHostApplicationLifetime hostApplicationLifetime, global::Application.Contracts.IServerInfoServices serverIpPortServices, ObdaNo.Application.CommonServices.Databases.MySqlService mySqlServices, FirewallService firewallService, global::Application.AutoUpdatorServices autoUpdatorService)
        {
            _hostApplicationLifetime = hostApplicationLifetime;
            _serverIpPortServices = serverIpPortServices;
            _mySqlServices = mySqlServices;
            _firewallService = firewallService;
            _autoUpdatorService = autoUpdatorService;
        }

        #region 服务相关
        /// <summary>
        /// StartAsync calls this first on Windows, before the firewall, daemon and MySQL steps.
        /// </summary>
        public void Init()
        {
            _mySqlServices.Init();
        }
        /// <summary>
        /// Installs the web service when needed and starts it. It returns at once if the service is
        /// already running or if another call is in progress.
        /// </summary>
        public void StartWebService(object view)
        {
            var outPut = string.Empty;
            try
            {
                if (_isStartingWebService)
                {
                    return;
                }
                _isStartingWebService = true;
                while (true)
                {
                    var status = NssmHelper.GetServiceStatus(WebServiceName, _mySqlServices.MysqlNssm);
                    if (status == ServiceStatusEnum.SERVICE_RUNNING)
                    {
                        Log.Information($"服务[{WebServiceName}]已在运行");
                        return;
                    }
                    // When the status casts to 1 or lower, the service is installed first, using
                    // the current process's executable and ServiceParameters. Any higher status
                    // other than running goes straight to the start.
                    if ((int)status <= 1)
                    {
                        //2.安装服务
                        Log.Information($"正在安装服务[{WebServiceName}],请稍等...");
                        var install = NssmHelper.InstallService(WebServiceName, ProcessHelper.GetCurrentProcessFileName(), ServiceParameters, _mySqlServices.MysqlNssm);
                        if (!install.Item1)
                        {
                            Log.Information($"安装服务[{WebServiceName}]失败[{install.Item2}]");
                            return;
                        }
                        Log.Information($"安装服务[{WebServiceName}]成功");
                    }
                    //3.启动服务
                    Log.Information($"正在启动服务[{WebServiceName}],请稍等...");
                    if (NssmHelper.StartService(WebServiceName, out outPut, _mySqlServices.MysqlNssm))
                    {
                        Log.Information($"启动服务[{WebServiceName}]成功");
                        break;
                    }
                    // A failed start whose output mentions SERVICE_START_PENDING is treated as
                    // done, because the service is still coming up.
                    if (outPut.Contains("SERVICE_START_PENDING", StringComparison.OrdinalIgnoreCase))
                    {
                        Log.Information($"服务[{WebServiceName}]正在启动中[{outPut}]");
                        break;
                    }
                    //如果启动失败,那么提示重新安装服务
                    if (!NssmHelper.CheckServiceIsValid(WebServiceName))
                    {
                        // Removing the service and continuing sends the loop back to the status
                        // check, where the removed service is installed again and restarted.
                        Log.Information($"启动服务[{WebServiceName}]失败[{outPut}],尝试删除服务,并重新安装启动");
                        NssmHelper.RemoveService(WebServiceName, _mySqlServices.MysqlNssm);
                        continue;
                    }
                    // The service is still valid but would not start, so no reinstall is tried and
                    // the loop ends.
                    Log.Information($"启动服务[{WebServiceName}]失败[{outPut}]");
                    break;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
            finally
            {
                _isStartingWebService = false;
            }
        }
        /// <summary>
        /// Forwards to MySqlService and passes view through unchanged.
        /// </summary>
        public void StartMySqlService(object? view = null)
        {
            _mySqlServices.StartMySqlService(view);
        }
        /// <summary>
        /// WaitMySqlServicesRunning polls this every 3 seconds during start-up.
        /// </summary>
        public bool MySqlServiceIsRunning
        {
            get
            {
                return _mySqlServices.IsRunning();
            }
        }

        /// <summary>
        /// Uses the same install-and-start loop as StartWebService, but installs Daemon.exe from
        /// the application base directory and has no re-entry guard.
        /// </summary>
        public void StartDaemonService(object? view = null)
        {
            var outPut = string.Empty;
            try
            {
                while (true)
                {
                    var status = NssmHelper.GetServiceStatus(DaemonServiceName, _mySqlServices.MysqlNssm);
                    if (status == ServiceStatusEnum.SERVICE_RUNNING)
                    {
                        Log.Information($"服务[{DaemonServiceName}]已在运行");
                        return;
                    }
                    if ((int)status <= 1)
                    {
                        //2.安装服务
                        Log.Information($"正在安装服务[{DaemonServiceName}],请稍等...");
                        var install = NssmHelper.InstallService(DaemonServiceName, $"{AppContext.BaseDirectory}Daemon.exe", ServiceParameters, _mySqlServices.MysqlNssm);
                        if (!install.Item1)
                        {
                            Log.Information($"安装服务[{DaemonServiceName}]失败[{install.Item2}]");
                            return;
                        }
                        Log.Information($"安装服务[{DaemonServiceName}]成功");
                    }
                    //3.启动服务
                    Log.Information($"正在启动服务[{DaemonServiceName}],请稍等...");
                    if (NssmHelper.StartService(DaemonServiceName, out outPut, _mySqlServices.MysqlNssm))
                    {
                        Log.Information($"启动服务[{DaemonServiceName}]成功");
                        break;
                    }
                    if (outPut.Contains("SERVICE_START_PENDING", StringComparison.OrdinalIgnoreCase))
                    {
                        Log.Information($"服务[{DaemonServiceName}]正在启动中[{outPut}]");
                        break;
                    }
                    //如果启动失败,那么提示重新安装服务
                    if (!NssmHelper.CheckServiceIsValid(DaemonServiceName))
                    {
                        // Before reinstalling, the program path registered for the service is
                        // checked. If that file is gone, the loop stops instead of removing and
                        // reinstalling a service whose program cannot start.
                        var applicationPath = NssmHelper.GetServiceApplicationPath(DaemonServiceName);
                        if (!File.Exists(applicationPath))
                        {
                            Log.Information($"服务[{DaemonServiceName}]程序[{applicationPath}]未找到,请确认是否已被杀毒软件误删");
                            break;
                        }
                        Log.Information($"启动服务[{DaemonServiceName}]失败[{outPut}],尝试删除服务,并重新安装启动");
                        NssmHelper.RemoveService(DaemonServiceName, _mySqlServices.MysqlNssm);
                        continue;
                    }
                    Log.Information($"启动服务[{DaemonServiceName}]失败[{outPut}]");
                    break;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
        }
        /// <summary>
        /// Reads the web service's ports and makes sure the firewall rule named after
        /// WebServiceName covers them. AddPorts re-checks after adding, so a true result means the
        /// ports were confirmed open. Exceptions, including any from CheckPort, are logged here.
        /// </summary>
        public void OpenServicesFirewallPort(object? view = null)
        {
            try
            {
                var port = _serverIpPortServices.GetPorts();
                if (_firewallService.CheckPort(WebServiceName, port))
                {
                    Log.Information($"服务[{WebServiceName}]端口号[{string.Join(",", port)}]已打开");
                    return;
                }
                if (_firewallService.AddPorts(WebServiceName, port))
                {
                    Log.Information($"打开服务{WebServiceName}端口号[{string.Join(",", port)}]成功");
                    return;
                }
                Log.Information($"打开服务{WebServiceName}端口号[{string.Join(",", port)}]失败");
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
        }
        #endregion

        #region 系统相关
        /// <summary>
        /// Opens the logs folder under the base directory in the shell. The folder is created first
        /// if missing, so the shell always has a folder to open.
        /// </summary>
        public void ViewSystemLog(object view)
        {
            try
            {
                var logFilePath = Path.Combine(AppContext.BaseDirectory, "logs");
                if (!Directory.Exists(logFilePath))
                {
                    Directory.CreateDirectory(logFilePath);
                }
                ProcessHelper.Start(new ProcessStartInfo(logFilePath) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
        }
        public void ViewDbBackUpFiles(object view)
        {
            try
            {
                var mysqldumpPath = _mySqlServices.GetMysqlDumpPath();
                // Without a mysqldump file there is no base for the backup path, so nothing is
                // opened.
                if (!File.Exists(mysqldumpPath))
                {
                    return;
                }
                // The backup folder sits beside the directory that holds mysqldump: for
                // X\bin\mysqldump.exe it is X\backup.
                var backupPath = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(mysqldumpPath))!, "backup");
                if (!Directory.Exists(backupPath))
                {
                    Directory.CreateDirectory(backupPath);
                }
                ProcessHelper.Start(new ProcessStartInfo(backupPath) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
        }
        #endregion

        #region AutoUpdater
        public void CheckUpdate(object view)
        {
            // Because of ??=, only the first call sets the callback, so the view captured on that
            // first call is the one every later check passes on.
            _autoUpdatorService.CheckUpdateCallback ??= (args) => CheckUpdateCallback(view, args);
            _autoUpdatorService.CheckUpdate(global::Application.CheckUpdateMode.Normal, true);
        }
        /// <summary>
        /// Returns quietly on an error or when no update is available. Otherwise it marks the
        /// update for the web service with its UI started and blocks until DownloadUpdate finishes.
        /// Only after a successful download does it stop the web service and end this process.
        /// </summary>
        public void CheckUpdateCallback(object view, UpdateInfoEventArgs args)
        {
            if (args.Error.IsNotNull())
            {
                return;
            }
            if (!args.IsUpdateAvailable)
            {
                return;
            }
            //设置服务名称
            args.ServiceName = WebServiceName;
            args.IsStartServiceUI = true;
            var downloaded = _autoUpdatorService.DownloadUpdate(args).GetAwaiter().GetResult();
            if (!downloaded)
            {
                return;
            }
            //UI更新升级不适用 先终止服务 然后更新完成后 通过服务重跑UI
            NssmHelper.StopService(WebServiceName, out _, _mySqlServices.MysqlNssm);
            StopApplication();
        }
        /// <summary>
        /// Stops the web service, calls ProcessHelper.KillProcess for "eWeb" and releases the
        /// single-app lock. The lock is released before this executable is started again, and then
        /// the current process ends.
        /// </summary>
        public void RestartApplication(object view)
        {
            NssmHelper.StopService(WebServiceName, out _, _mySqlServices.MysqlNssm);
            ProcessHelper.KillProcess("eWeb", false);
            SingleAppHelper.Dispose();
            ProcessHelper.Start(ProcessHelper.GetCurrentProcessFileName());
            StopApplication();
        }
        /// <summary>
        /// Releases the single-app lock before ending, in the same order as RestartApplication.
        /// </summary>
        public bool ExitApplication(object view)
        {
            //释放应用锁
            SingleAppHelper.Dispose();
            StopApplication();
            return true;
        }
        /// <summary>
        /// Signals the host to stop, then Environment.Exit ends the process at once with the
        /// current Environment.ExitCode, so no caller code after this call runs.
        /// </summary>
        private void StopApplication()
        {
            _hostApplicationLifetime.StopApplication();
            Environment.Exit(Environment.ExitCode);
        }
        #endregion
    }
}
