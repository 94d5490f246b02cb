/*
 * Wraps the nssm command-line tool to install, remove, start, stop and query Windows services and
 * to read or set their parameters. Each nssm call uses the optional nssmExeFile argument when
 * given, else the shared static NssmExeFile, which the static constructor sets and LoadNssmExe can
 * replace. The direct methods run nssm as a hidden child process and treat any text on standard
 * output as success. The X variants instead write a batch file, run it with the runas verb, and
 * then judge success by reading the service state back through GetServiceStatus. StopService,
 * StopServiceX and SetServiceOutLog query that state first and branch on it.
 */
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using Infrastructure.Shared.Models;
namespace Infrastructure.Shared.Helpers
{
    public static class NssmHelper
    {
        /// <summary>
        /// Default nssm path shared by every call that is not given its own path; later calls to
        /// LoadNssmExe overwrite it for the whole process.
        /// </summary>
        private static string NssmExeFile { get; set; }

        static NssmHelper()
        {
            // Looks first in a Resources folder beside the application; if no file is there, the
            // path under main\Resources is taken without checking that it exists either.
            NssmExeFile = Path.Combine(AppContext.BaseDirectory,"Resources", "nssm.exe");
            if (!File.Exists(NssmExeFile))
            {
                NssmExeFile = Path.Combine(AppContext.BaseDirectory, "main", "Resources", "nssm.exe");

            }
        }

        public static void LoadNssmExe(string nssmExePath)
        {
            // Takes a folder, not a file: for an argument of C:\tools the path becomes
            // C:\tools\nssm.exe.
            NssmExeFile = nssmExePath + @"\nssm.exe";
        }
        /// <summary>
        /// The path is passed unquoted: Process keeps a path with spaces as one file name. Output and error
        /// are decoded as UTF-16, and callers still strip any NUL characters left over. All three
        /// streams are redirected so no window shows and the text can be parsed.
        /// </summary>
        private static Process Create(string? nssmExeFile = null)
        {
            return new Process
            {
                StartInfo =
                        {
                            FileName = nssmExeFile ?? NssmExeFile,
                            WindowStyle = ProcessWindowStyle.Hidden,
                            UseShellExecute = false,
                            CreateNoWindow = true,
                            StandardInputEncoding = Encoding.Default,
                            StandardOutputEncoding = Encoding.Unicode,
                            StandardErrorEncoding = Encoding.Unicode,
                            RedirectStandardInput = true,
                            RedirectStandardOutput = true,
                            RedirectStandardError = true
                        }
            };
        }

        /// <summary>
        /// 将参数用引号包裹，避免参数中的空格或特殊字符被当作命令解析
        /// </summary>
        private static string Quote(string? value)
        {
            // Embedded double quotes are removed rather than escaped, so My"Svc becomes "MySvc",
            // and a null value yields an empty quoted pair.
            return $"\"{value?.Replace("\"", string.Empty)}\"";
        }

        /// <summary>
        /// 安装 windows 服务
        /// </summary>
        /// <param name="serviceName">服务名称</param>
        /// <param name="exeFile">文件路径</param>
        /// <param name="param">参数：e.g client -b=127.0.0.1:60000 -s=127.0.0.1:22</param>
        /// <param name="nssmExeFile"></param>
        /// <returns></returns>
        public static (bool Succeed, string msg) InstallService(string serviceName, string exeFile, string param = "", string? nssmExeFile = null)
        {
            // Runs nssm install directly, without elevation, so it only succeeds when the current
            // process already has the rights to create services.
            Process p = Create(nssmExeFile);
            // The service name goes through Quote, the executable path is wrapped in quotes as
            // given, and param is appended raw, so the caller must quote any spaces inside its own
            // arguments.
            p.StartInfo.Arguments = $" install {Quote(serviceName)} \"{exeFile}\" {param}";
            p.Start();
            p.WaitForExit();
            // NUL, CR and LF are deleted outright, so a multi-line message is joined with no
            // separator between lines.
            var res = p.StandardOutput.ReadToEnd()?.Replace("\0", "", StringComparison.OrdinalIgnoreCase).Replace("\r", "", StringComparison.OrdinalIgnoreCase).Replace("\n", "", StringComparison.OrdinalIgnoreCase);
            var err = p.StandardError.ReadToEnd()?.Replace("\0", "", StringComparison.OrdinalIgnoreCase).Replace("\r", "", StringComparison.OrdinalIgnoreCase).Replace("\n", "", StringComparison.OrdinalIgnoreCase);
            p.Close();
            // Success is decided only by whether standard output had text; the exit code is not
            // read, and on failure the error text is returned instead.
            if (!string.IsNullOrEmpty(res))
            {
                return (true, res);
            }
            else
            {
                return (false, err);
            }
        }

        /// <summary>
        /// 安装 windows 服务
        /// </summary>
        /// <param name="serviceName">服务名称</param>
        /// <param name="exeFile">文件路径</param>
        /// <param name="param">参数：e.g client -b=127.0.0.1:60000 -s=127.0.0.1:22</param>
        /// <param name="nssmExeFile"></param>
        /// <returns></returns>
        public static async Task<(bool status, string msg)> InstallServiceX(string serviceName, string exeFile, string param = "", string? nssmExeFile = null)
        {
            // The command line is the prefix from BatHelper.GetAdminAccessCmd followed by the
            // quoted nssm path and the install arguments, with the same quoting as InstallService.
            var admin = BatHelper.GetAdminAccessCmd();
            var cmd = admin + $"{Quote(nssmExeFile ?? NssmExeFile)} install {Quote(serviceName)} \"{exeFile}\" {param}";

            // Batch files go to a folder named after the entry assembly under the common
            // application data folder, which is created on first use.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Assembly.GetEntryAssembly().GetName().Name);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // The batch file is named after the service, so install, remove, start and stop for
            // one service all overwrite the same file.
            var batPath = Path.Combine(folder, $"{serviceName}.bat");
            FileHelper.WriteAllText(batPath,cmd);
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = batPath;
            startInfo.UseShellExecute = true;
            // With shell execution on, the runas verb asks Windows to start the batch file
            // elevated; Process.Start may return null, and then there is nothing to wait for.
            startInfo.Verb = "runas";
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            Process.Start(startInfo)?.WaitForExit();

            await Task.Delay(500);//防止状态更新不及时
            var runningStatus = NssmHelper.GetServiceStatus(serviceName, nssmExeFile);
            // Install counts as successful whenever the service now reports any known state,
            // including Stopped, because a freshly installed service has not been started.
            if (runningStatus is ServiceStatusEnum.NotInstalled or ServiceStatusEnum.UnknownError)
            {
                return (false, runningStatus.ToString());
            }
            else
            {
                return (true, runningStatus.ToString());
            }
        }

        /// <summary>
        /// Returns nssm's standard output with line breaks turned into spaces and does not check
        /// it; the confirm argument makes nssm remove without asking.
        /// </summary>
        public static string RemoveService(string serviceName, string? nssmExeFile = null)
        {
            Process p = Create(nssmExeFile);
            p.StartInfo.Arguments = " remove " + Quote(serviceName) + " confirm";
            p.Start();
            p.WaitForExit();
            var res = p.StandardOutput.ReadToEnd()?.Replace("\0", "", StringComparison.OrdinalIgnoreCase).Replace("\r", " ", StringComparison.OrdinalIgnoreCase).Replace("\n", " ", StringComparison.OrdinalIgnoreCase);
            p.Close();
            return res;
        }

        /// <summary>
        /// Elevated removal through the shared batch file; unlike the install and start variants it
        /// does not pause before checking the state.
        /// </summary>
        public static (bool status, string msg) RemoveServiceX(string serviceName, string? nssmExeFile = null)
        {
            var admin = BatHelper.GetAdminAccessCmd();
            var cmd = admin + Quote(nssmExeFile ?? NssmExeFile) + " remove " + Quote(serviceName) + " confirm";

            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Assembly.GetEntryAssembly().GetName().Name);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            var batPath = Path.Combine(folder, $"{serviceName}.bat");
            
            FileHelper.WriteAllText(batPath,cmd);
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = batPath;
            startInfo.UseShellExecute = true;
            startInfo.Verb = "runas";
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            Process.Start(startInfo)?.WaitForExit();
            var runningStatus = NssmHelper.GetServiceStatus(serviceName, nssmExeFile);
            // Only NotInstalled counts as removed; since GetServiceStatus also returns
            // NotInstalled when the status query itself fails, such a failure reads as success
            // here.
            if (runningStatus != ServiceStatusEnum.NotInstalled)
            {
                return (false, runningStatus.ToString());
            }
            else
            {
                return (true, runningStatus.ToString());
            }

        }
        public static bool StartService(string serviceName, out string errMsg, string? nssmExeFile = null)
        {
            return ServiceHandle("start", serviceName, out errMsg, nssmExeFile);
        }

        /// <summary>
        /// 启动服务
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="nssmExeFile"></param>
        /// <returns></returns>
        public static async Task<(bool status, string msg)> StartServiceX(string serviceName, string? nssmExeFile = null)
        {
            // Elevated start through the shared per-service batch file, followed by a state check.
            var admin = BatHelper.GetAdminAccessCmd();
            var cmd = admin + Quote(nssmExeFile ?? NssmExeFile) + " start " + Quote(serviceName);

            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Assembly.GetEntryAssembly().GetName().Name);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            var batPath = Path.Combine(folder, $"{serviceName}.bat");
            FileHelper.WriteAllText(batPath, cmd);
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = batPath;
            startInfo.UseShellExecute = true;
            startInfo.Verb = "runas";
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            Process.Start(startInfo)?.WaitForExit();

            await Task.Delay(500);//防止状态更新不及时
            var runningStatus = NssmHelper.GetServiceStatus(serviceName, nssmExeFile);
            // Success needs the service to report Running after the 500 ms pause; a service still
            // in SERVICE_START_PENDING returns false with that state name.
            if (runningStatus != ServiceStatusEnum.Running)
            {
                return (false, runningStatus.ToString());
            }
            else
            {
                return (true, runningStatus.ToString());
            }
        }

        /// <summary>
        /// Already stopped counts as success with an empty errMsg; Paused, the pending states and
        /// UnknownError return false with the state name as errMsg.
        /// </summary>
        public static bool StopService(string serviceName, out string errMsg, string? nssmExeFile = null)
        {
            errMsg = string.Empty;
            ServiceStatusEnum status = GetServiceStatus(serviceName, nssmExeFile);
            if (status == ServiceStatusEnum.NotInstalled)
            {
                errMsg = "NotInstalled";
                return false;
            }
            else if (status == ServiceStatusEnum.Running)
            {
                return ServiceHandle("stop", serviceName, out errMsg, nssmExeFile);
            }
            else if (status == ServiceStatusEnum.Stopped)
            {
                return true;
            }
            else
            {
                errMsg = status.ToString();
                return false;
            }
        }

        /// <summary>
        /// 停止服务
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="nssmExeFile"></param>
        /// <returns></returns>
        public static (bool status, string msg) StopServiceX(string serviceName, string? nssmExeFile = null)
        {
            // Unlike StopService, a service that is already stopped, or in any other state than
            // Running, returns false with its state name and nothing is run.
            ServiceStatusEnum status = GetServiceStatus(serviceName, nssmExeFile);
            if (status != ServiceStatusEnum.Running)
            {
                //未运行 直接返回
                return (false, status.ToString());
            }

            var cmd = BatHelper.GetAdminAccessCmd() + Quote(nssmExeFile ?? NssmExeFile) + " stop " + Quote(serviceName);
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Assembly.GetEntryAssembly().GetName().Name);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            var batPath = Path.Combine(folder, $"{serviceName}.bat");
            try
            {
                // Only the batch file write is guarded; a failure here is returned as its
                // exception message before anything is started.
                FileHelper.WriteAllText(batPath, cmd);
            }
            catch (Exception ex)
            {
                return (false, ex.Message);
            }
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = batPath;
            startInfo.UseShellExecute = true;
            startInfo.Verb = "runas";
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            Process.Start(startInfo)?.WaitForExit();
            status = GetServiceStatus(serviceName, nssmExeFile);
            // After the batch file runs, any state other than Running counts as stopped, including
            // NotInstalled and SERVICE_STOP_PENDING.
            if (status != ServiceStatusEnum.Running)
            {
                return (true, status.ToString()); 
            }
            else
            {
                return (false, status.ToString());
            }
        }


        /// <summary>
        /// 服务操作
        /// e.g 启动  NssmHelper.ServiceHandle("start", "[name]");
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        private static bool ServiceHandle(string cmd, string serviceName, out string resultMsg, string? nssmExeFile = null)
        {
            // Runs nssm with the given verb and quoted service name, for example " status "MySvc"
            // ". The result is true when standard output has text, which becomes resultMsg;
            // otherwise resultMsg is the error output and the result is false.
            resultMsg = string.Empty;
            Process p = Create(nssmExeFile);
            p.StartInfo.Arguments = $" {cmd} {Quote(serviceName)} ";
            p.Start();
            p.WaitForExit();
            var res = p.StandardOutput.ReadToEnd()?.Replace("\0", "", StringComparison.OrdinalIgnoreCase).Replace("\r", "", StringComparison.OrdinalIgnoreCase).Replace("\n", "", StringComparison.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(res))
            {
                var err = p.StandardError.ReadToEnd()?.Replace("\0", "", StringComparison.OrdinalIgnoreCase).Replace("\r", "", StringComparison.OrdinalIgnoreCase).Replace("\n", "", StringComparison.OrdinalIgnoreCase);
                resultMsg = err;
                return false;
            }
            resultMsg = res.Replace("\0", "", StringComparison.OrdinalIgnoreCase).Replace("\r", "", StringComparison.OrdinalIgnoreCase).Replace("\n", "", StringComparison.OrdinalIgnoreCase);
            p.Close();
            return true;
        }

        /// <summary>
        /// 查询服务状态
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="nssmExeFile"></param>
        /// <returns></returns>
        private static bool LookServiceStatus(string serviceName, out string resultMsg, string? nssmExeFile = null)
        {
            // Shared by GetServiceStatus; status is passed to nssm as the verb, so resultMsg holds
            // the state text nssm printed.
            return ServiceHandle("status", serviceName, out resultMsg, nssmExeFile);
        }

        public static ServiceStatusEnum GetServiceStatus(string serviceName, string? nssmExeFile = null)
        {
            // An empty standard output, which covers both a missing service and an nssm that
            // failed to run, maps to NotInstalled.
            var lookRes = LookServiceStatus(serviceName, out string msg, nssmExeFile);
            if (!lookRes)
            {
                return ServiceStatusEnum.NotInstalled;
            }
            var res = msg?.Replace("\r\n", "", StringComparison.OrdinalIgnoreCase);
            // States are found by case-insensitive substring search in a fixed order, so output
            // such as SERVICE_RUNNING gives Running; the two pending states are matched by the
            // enum member names, and text matching none gives UnknownError.
            if (res?.IndexOf("service_stopped", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return ServiceStatusEnum.Stopped;
            }
            else if (res?.IndexOf("service_running", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return ServiceStatusEnum.Running;
            }
            else if (res?.IndexOf("service_paused", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return ServiceStatusEnum.Paused;
            }
            else if (res?.IndexOf(ServiceStatusEnum.SERVICE_START_PENDING.ToString(), StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return ServiceStatusEnum.SERVICE_START_PENDING;
            }
            else if (res?.IndexOf(ServiceStatusEnum.SERVICE_STOP_PENDING.ToString(), StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return ServiceStatusEnum.SERVICE_STOP_PENDING;
            }
            else
            {
                return ServiceStatusEnum.UnknownError;
            }
        }

        /// <summary>
        /// 获取服务 参数
        /// nssm get [服务名] [描述]
        /// e.g 获取服务 服务名为 MyService 的应用程序路径
        /// nssm get MyService Application  
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="parmas">需要获取的参数 Application AppParameters</param>
        /// <returns></returns>
        public static (bool, string?, string?) GetServiceParam(string serviceName, string parmas = "Application", string? nssmExeFile = null)
        {
            // Runs nssm get with the quoted service name and parameter name. It returns (true,
            // value, null) when standard output has non-blank text, or (false, null, error text)
            // otherwise; line breaks in either become spaces.
            Process p = Create(nssmExeFile);
            p.StartInfo.Arguments = $" get {Quote(serviceName)} {Quote(parmas)} ";
            p.Start();
            p.WaitForExit();
            var res = p.StandardOutput.ReadToEnd()?.Replace("\0", "", StringComparison.OrdinalIgnoreCase).Replace("\r", " ", StringComparison.OrdinalIgnoreCase).Replace("\n", " ", StringComparison.OrdinalIgnoreCase).Trim();

            if (string.IsNullOrWhiteSpace(res))
            {
                var err = p.StandardError.ReadToEnd()?.Replace("\0", "", StringComparison.OrdinalIgnoreCase).Replace("\r", " ", StringComparison.OrdinalIgnoreCase).Replace("\n", " ", StringComparison.OrdinalIgnoreCase);
                return (false, null, err);
            }
            var resStr = res.Replace("\0", "", StringComparison.OrdinalIgnoreCase).Replace("\r", " ", StringComparison.OrdinalIgnoreCase).Replace("\n", " ", StringComparison.OrdinalIgnoreCase);
            p.Close();
            return (true, resStr, null);
        }

        /// <summary>
        /// 检查服务是否有效--应用程序路径是否存在
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public static bool CheckServiceIsValid(string serviceName)
        {
            // True only when nssm reports an Application path and a file exists there; any
            // failure, including an exception, gives false. The default nssm path is always used.
            try
            {
                var result = NssmHelper.GetServiceParam(serviceName, "Application");
                if (result.Item1)
                {
                    if (File.Exists(result.Item2))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// 获取服务的应用程序路径
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public static string? GetServiceApplicationPath(string serviceName)
        {
            // Returns the Application value from GetServiceParam, or null when nssm gave no output
            // or an exception was thrown.
            try
            {
                var result = NssmHelper.GetServiceParam(serviceName, "Application");
                return result.Item1 ? result.Item2 : null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 设置服务输出日志文件路径
        /// e.g
        /// nssm set [服务名] AppParameters [参数] 
        /// nssm set MyService AppDirectory AAA\BB    
        /// 
        /// nssm set MyService AppStdout test.log     
        /// 设置标准日志文件为 AAA\BB\test.log
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="stdOutLog"></param>
        /// <param name="stdErrLog"></param>
        /// <param name="nssmExeFile"></param>
        /// <exception cref="Exception"></exception>
        public static bool SetServiceOutLog(string serviceName, string stdOutLog, string stdErrLog, string? nssmExeFile = null)
        {
            // Throws when the status query reports NotInstalled, which also happens when nssm
            // itself could not be run.
            ServiceStatusEnum serviceStatus = GetServiceStatus(serviceName, nssmExeFile);
            if (serviceStatus == ServiceStatusEnum.NotInstalled)
            {
                throw new Exception("服务未安装");
            }
            Process p = Create(nssmExeFile);
            p.StartInfo.Arguments = $" set {Quote(serviceName)} AppStdout  {Quote(stdOutLog)} ";
            p.Start();
            p.WaitForExit();
            // The same Process object is started a second time with new arguments to set the error
            // log; neither nssm result is read, so the method returns true whatever nssm reported.
            p.StartInfo.Arguments = " set " + Quote(serviceName) + " AppStderr " + Quote(stdErrLog);
            p.Start();
            p.WaitForExit();
            p.Close();
            return true;
        }


        /// <summary>
        /// Tears down two fixed services in two passes, ignoring all results and exceptions. The
        /// first pass uses nssm to stop and remove each service and kills its process by name. The
        /// second pass repeats the stop and delete through sc and kills again, so it still runs
        /// when the nssm pass throws partway.
        /// </summary>
        public static void StopWebService()
        {

            try
            {
                try
                {
                    var appExe = $"ObdaNo.Web.Service";
                    var stopState = NssmHelper.StopService(appExe, out var _);
                    var removeState = NssmHelper.RemoveService(appExe);
                    ProcessHelper.KillProcess("eWeb");

                    appExe = "ObdaNo.Daemon.Service";
                    stopState = NssmHelper.StopService(appExe, out _);
                    removeState = NssmHelper.RemoveService(appExe);
                    ProcessHelper.KillProcess("Daemon");
                }
                catch (Exception ex)
                {
                }
                CmdHelper.ExecuteCmd($"sc stop ObdaNo.Web.Service");
                CmdHelper.ExecuteCmd($"sc delete ObdaNo.Web.Service");
                ProcessHelper.KillProcess("eWeb");

                CmdHelper.ExecuteCmd($"sc stop ObdaNo.Daemon.Service");
                CmdHelper.ExecuteCmd($"sc delete ObdaNo.Daemon.Service");
                ProcessHelper.KillProcess("Daemon");
            }
            catch (Exception ex)
            {
            }
        }

    }
}
