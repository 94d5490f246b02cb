/*
 * Process utilities for Windows: mapping process IDs to ports from netstat output, finding and
 * killing processes by name, ending the current process, starting processes, and bringing a
 * process window to the front. Lookups and kills first try System.Diagnostics.Process and fall
 * back to Win32Process when that call throws. Most methods catch exceptions and return false, null
 * or an empty or partly filled collection instead of throwing.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.ComponentModel;


namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// 进程辅助操作类
    /// </summary>
    public static class ProcessHelper
    {
        /// <summary>
        /// Win32 calls used only by ActivateWindow to restore a window and give it focus.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(nint windowHandle);

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindow(
            nint windowHandle,
            int command);

        /// <summary>
        /// 获取进程的端口配置
        /// <para>返回 Key: 进程ID Value：端口</para>
        /// </summary>
        /// <returns></returns>
        public static Dictionary<int, List<int>> GetProcessPorts()
        {
            // Runs netstat -ano through cmd.exe and returns a map from process ID to its distinct
            // local TCP and UDP ports. An exception while reading or parsing stops the scan and
            // returns whatever was collected up to that line.
            Dictionary<int, List<int>> processIDPortInfo = new Dictionary<int, List<int>>();
            try
            {
                processIDPortInfo = new Dictionary<int, List<int>>();
                Process proc = new Process();
                proc.StartInfo.FileName = "cmd.exe";
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardInput = true;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.CreateNoWindow = true;
                proc.Start();

                // The exit line makes cmd.exe quit after netstat, which closes standard output so
                // ReadLine returns null and the loop ends.
                proc.StandardInput.WriteLine("netstat -ano");
                proc.StandardInput.WriteLine("exit");

                // Collapsing each run of whitespace into a single comma lets the line be split
                // into columns whatever the padding width.
                Regex r = new Regex(@"\s+", RegexOptions.Compiled);

                while (true)
                {
                    var ss = proc.StandardOutput.ReadLine();
                    if (ss == null)
                    {
                        break;
                    }

                    ss = ss.Trim();
                    if (ss.StartsWith("TCP", StringComparison.OrdinalIgnoreCase))
                    {
                        ss = r.Replace(ss, @",");  //以逗号代替空白符一个或多个
                        string[] tt = ss.Split(',');
                        string addressStr = tt[1];
                        var index = addressStr.LastIndexOf(':');
                        int port = int.Parse(addressStr.Substring(index + 1)); // 端口
                        int pid = int.Parse(tt[4]);  // 进程ID


                        // A port seen twice for one PID, for example on both IPv4 and IPv6, is
                        // stored once.
                        if (processIDPortInfo.ContainsKey(pid))
                        {
                            if (!processIDPortInfo[pid].Contains(port))
                            {
                                processIDPortInfo[pid].Add(port);
                            }
                        }
                        else
                        {
                            var ports = new List<int>() { port };
                            processIDPortInfo.Add(pid, ports);
                        }
                    }
                    else if (ss.StartsWith("UDP", StringComparison.OrdinalIgnoreCase))
                    {
                        ss = r.Replace(ss, @",");  //以逗号代替空白符一个或多个
                        string[] tt = ss.Split(',');
                        string addressStr = tt[1];
                        var index = addressStr.LastIndexOf(':');
                        int port = int.Parse(addressStr.Substring(index + 1)); // 端口
                        int pid = int.Parse(tt[3]);  // 进程ID


                        if (processIDPortInfo.ContainsKey(pid))
                        {
                            if (!processIDPortInfo[pid].Contains(port))
                            {
                                processIDPortInfo[pid].Add(port);
                            }
                        }
                        else
                        {
                            var ports = new List<int>() { port };
                            processIDPortInfo.Add(pid, ports);
                        }
                    }

                }

                proc.Close();
            }
            catch (Exception ex)
            {
            }

            return processIDPortInfo;
        }

        /// <summary>
        /// Process.GetProcessesByName 获取权限不足情况下的替代方案
        /// </summary>
        /// <param name="processName"></param>
        /// <returns></returns>
        public static List<Process> GetProcessesByName(string processName)
        {
            // Falls back to IDs from Win32Process when the managed lookup throws. If the fallback
            // then fails on any ID, an empty list is returned and processes already found are
            // dropped.
            try
            {
                return Process.GetProcessesByName(processName).ToList();
            }
            catch (Exception ex)
            {
                try
                {
                    var processes = new List<Process>();
                    var processIds = Win32Process.GetProcessIdsByName(processName);
                    foreach (var pid in processIds)
                    {
                        processes.Add(Process.GetProcessById(pid));
                    }
                    return processes;
                }
                catch (Exception e)
                {
                    return new List<Process>();
                }
            }
        }

        /// <summary>
        /// 根据进程名称 结束进程
        /// </summary>
        /// <param name="processName">进程名称</param>
        /// <param name="includeMySelf">是否包含自己（当前进程）</param>
        /// <returns>成功或者失败</returns>
        public static bool KillProcess(string processName, bool includeMySelf = false)
        {
            try
            {
                // The current process is skipped while matches are killed and is ended at the end
                // only when it matched and includeMySelf is true.
                var current = Process.GetCurrentProcess();//获取当前进程信息，方便判断
                try
                {
                    // No matching process leaves the loop empty and returns true.
                    Process[] processes = Process.GetProcessesByName(processName);
                    bool isMy = false;
                    foreach (var item in processes)
                    {
                        try
                        {
                            if (item.Id == current.Id)
                            {
                                isMy = true;
                                continue;
                            }
                            // Waits after each Kill so the process has exited before the next one
                            // is handled.
                            item.Kill();
                            item.WaitForExit();
                        }
                        catch (Win32Exception ex)
                        {
                            // The first process that cannot be killed returns false at once,
                            // leaving the remaining matches running.
                            return false;
                        }
                        catch (InvalidOperationException ex)
                        {
                            return false;
                        }
                        catch (Exception ex)
                        {
                            return false;
                        }
                    }
                    if (isMy && includeMySelf)
                    {
                        current.Kill();
                    }
                }
                catch (Exception e)
                {
                    // Reached only when the lookup or the final self-kill throws; the fallback's
                    // outcome is not checked, so the method then returns true unless the fallback
                    // itself throws.
                    Win32Process.TerminateProcessByName(processName, current, includeMySelf);
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查找进程执行自杀命令 不输入进程名称
        /// </summary>
        /// <returns></returns>
        public static bool KillMyself()
        {
            try
            {
                // Kills every other process with the current process name and then the current
                // process, so the return value is seldom seen by the caller.
                var current = Process.GetCurrentProcess();//获取当前进程信息，方便判断

                try
                {
                    var processes = Process.GetProcessesByName(current.ProcessName);
                    foreach (var item in processes)
                    {
                        try
                        {
                            if (item.Id == current.Id)
                            {
                                continue;
                            }
                            item.Kill();
                            item.WaitForExit();
                        }
                        catch (Win32Exception ex)
                        {
                            return false;
                        }
                        catch (InvalidOperationException ex)
                        {
                            return false;
                        }
                        catch (Exception ex)
                        {
                            return false;
                        }
                    }
                    // The current process is killed last so that the other instances are already
                    // gone; any earlier failure returns false and leaves this process running.
                    current.Kill();
                }
                catch (Exception e)
                {
                    // Used when the lookup or self-kill throws; the current process is included in
                    // the name-based termination.
                    Win32Process.TerminateProcessByName(current.ProcessName, current, true);
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取当前执行文件的路径
        /// </summary>
        /// <returns></returns>
        public static string? GetCurrentProcessFileName()
        {
            // Prefers Environment.ProcessPath and falls back to the main module file name; the
            // result can still be null when neither is available.
            var fileName = Environment.ProcessPath ?? System.Diagnostics.Process.GetCurrentProcess().MainModule?.FileName;
            return fileName;
        }

        /// <summary>
        /// Returns null when Process.Start does not start a new process.
        /// </summary>
        public static Process? Start(ProcessStartInfo processStartInfo)
        {
            return Process.Start(processStartInfo);
        }

        public static void Start(string fileName)
        {
            Process.Start(fileName);
        }

        /// <summary>
        /// 以 System 权限启动进程
        /// </summary>
        /// <param name="childProcName"></param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public static bool CreateProcessAsUser(string childProcName, out string errMsg)
        {
            // Passes null arguments to the three-parameter overload; both overloads return
            // whatever WinAPI_Interop.CreateProcess returns.
            return CreateProcessAsUser(childProcName, null, out errMsg);
        }

        /// <summary>
        /// 以 System 权限启动进程
        /// </summary>
        /// <param name="childProcName"></param>
        /// <param name="arguments"></param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public static bool CreateProcessAsUser(string childProcName, string? arguments, out string? errMsg)
        {
            return WinAPI_Interop.CreateProcess(childProcName, arguments, out errMsg);
        }

        /// <summary>
        /// Waits up to one second for the process to become idle, then polls its main window handle
        /// up to ten times, 100 ms apart. The first non-zero handle is shown with command 9 and
        /// brought to the foreground. Any exception, such as a process with no window, is
        /// swallowed, so the caller gets no sign of failure.
        /// </summary>
        public static void ActivateWindow(
            this Process process)
        {
            try
            {
                process.WaitForInputIdle(1000);

                for (int i = 0; i < 10; i++)
                {
                    // Refresh is needed because Process caches MainWindowHandle; without it the
                    // polling would keep reading the zero handle seen before the window appeared.
                    process.Refresh();

                    var handle = process.MainWindowHandle;
                    if (handle != nint.Zero)
                    {
                        ShowWindow(handle, 9);
                        SetForegroundWindow(handle);
                        return;
                    }

                    Thread.Sleep(100);
                }
            }
            catch
            {

            }
        }
    }
}
