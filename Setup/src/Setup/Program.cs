/*
 * Main picks a task from the first command-line argument. "RunMsi" installs an MSI package.
 * "DISABLEADVTSHORTCUTS" and "REINSTALLMODE" pass the MSI path to MisDatabaseHelper. Any other
 * input opens the single-instance MainView window. RunMsi reads args[1] as the MSI path, args[2]
 * as a process id and args[3] as a shortcut file name. It first waits for that process to exit if
 * it runs this same executable, then grants access on the temp folders. Next it runs msiexec and
 * waits for it to finish. When the exit code is zero, it opens the matching desktop shortcut.
 */
using ObdaNo.Domain.Shared;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.MessageBoxs;
using System.Diagnostics;
using Winform.Base.Shared.UnhandledExceptions;
using WindowsInstaller;

namespace Setup
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // Null or empty arguments, and any unmatched first argument, fall through to the
            // window. The string cases are compared exactly, so case matters.
            if (args != null && args.Length >= 1)
            {
                switch (args[0])
                {
                    case "RunMsi":
                        {
                            RunMsi(args);
                            return;
                        }
                    case "DISABLEADVTSHORTCUTS":
                        {
                            DISABLEADVTSHORTCUTS(args);
                            return;
                        }
                    case "REINSTALLMODE":
                        {
                            REINSTALLMODE(args);
                            return;
                        }

                }
            }
            RunMainView();
        }

        public static void RunMainView()
        {
            DpiHelper.EnablePerMonitorV2DpiAwareness();
            HandleUnhandledException.RegisteredUnhandledExceptionHandle(); //此方法必须要在Main方法内设置
            // When the check on "Setup" returns true, the method returns before any window or
            // configuration is set up.
            if (SingleAppHelper.CheckAppIsRun("Setup"))
            {
                return;
            }

            ApplicationConfiguration.Initialize();
            Application.Run(new MainView());
        }
        public static void RunMsi(string[] args)
        {
            try
            {
                // The wait happens only when the process with id args[2] runs this same executable
                // file, compared case-insensitively. A bad id, an exited process or an unreadable
                // MainModule throws, and the exception is swallowed so installation still
                // proceeds.
                var process = Process.GetProcessById(int.Parse(args[2]));

                var processFileName = process.MainModule?.FileName;
                var currentExecFileName = ProcessHelper.GetCurrentProcessFileName();
                if (string.Equals(processFileName, currentExecFileName, StringComparison.OrdinalIgnoreCase))
                {
                    process.WaitForExit();
                }
            }
            catch (Exception)
            {

            }

            //添加文件夹权限：C:\Windows\Temp 和用户临时文件夹
            AddTempFoldersPermission();

            var msiPath = args[1];
            // All double quotes are removed so the path can be wrapped in exactly one pair. For
            // example, "C:\a b\x.msi" becomes /i "C:\a b\x.msi" REINSTALLMODE=amus.
            var quotedMsiPath = msiPath.Replace("\"", string.Empty);


            Process? process4AMUS = null;
            try
            {
                process4AMUS = ProcessHelper.Start(new ProcessStartInfo()
                {
                    Arguments = $@"/i  ""{quotedMsiPath}"" REINSTALLMODE=amus",
                    FileName = "msiexec"
                });
            }
            catch (Exception)
            {
                // If msiexec cannot be started, the MSI opens through its shell association using
                // the unmodified path. If that also fails, an error is shown and process4AMUS
                // stays null.
                try
                {
                    process4AMUS = ProcessHelper.Start(new ProcessStartInfo()
                    {
                        FileName = msiPath,
                        UseShellExecute = true
                    });
                }
                catch (Exception ex)
                {
                    MessageBoxNativeX.ShowError($"{ex}");
                }
            }
            try
            {
                // A null value means neither start succeeded, so there is nothing to wait for.
                if (process4AMUS == null) return;

                process4AMUS.WaitForExit();
                IconHelper.RefreshIcon();
                // Icons are refreshed whatever the exit code, but only a zero exit code goes on to
                // open the shortcut.
                if (process4AMUS.ExitCode != 0) return;

                try
                {
                    // A missing args[3] or a failed launch is swallowed here, so the installer
                    // result is not reported as an error.
                    var desktopShortcutPath = GetDesktopShortcutPath(args[3]);
                    if (desktopShortcutPath != null)
                    {
                        ProcessHelper.Start(new ProcessStartInfo(desktopShortcutPath)
                        {
                            UseShellExecute = true
                        });
                    }
                }
                catch (Exception)
                {

                }
            }
            catch (Exception ex)
            {
                MessageBoxNativeX.ShowError($"{ex}");
            }
        }

        /// <summary>
        /// The second argument is forwarded unchanged, and the process then exits without showing
        /// any window.
        /// </summary>
        public static void DISABLEADVTSHORTCUTS(string[] args)
        {
            MisDatabaseHelper.DISABLEADVTSHORTCUTS(args[1]);
        }
        public static void REINSTALLMODE(string[] args)
        {
            MisDatabaseHelper.REINSTALLMODE(args[1]);
        }

        static void AddTempFoldersPermission()
        {
            try
            {
                var tempFolders = new[]
                {
                    Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\Temp",//msiexec 文件夹
                    Path.GetTempPath(),//msiexec
                };
                // Any exception ends the loop and is swallowed. A failure on the Windows Temp
                // folder therefore skips the user temp path.
                foreach (var item in tempFolders)
                {
                    FileFolderAccessControlHelper.AddSecurityControll2Folder(item);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 依次检测公共桌面、用户桌面两个位置是否存在快捷方式，返回存在的路径；都不存在则返回 null。
        /// </summary>
        static string? GetDesktopShortcutPath(string shortcutName)
        {
            // 公共桌面：C:\Users\Public\Desktop  固定文件夹（Environment.SpecialFolder.CommonDesktopDirectory）
            string commonShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), shortcutName);

            if (!File.Exists(commonShortcutPath))
            {
                // The search order is the common desktop, then the user's DesktopDirectory, then
                // the Desktop folder. If all three miss, the path is set back to the common
                // desktop, and the check below returns null.
                commonShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), shortcutName);
                if (!File.Exists(commonShortcutPath))
                {
                    commonShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), shortcutName);
                    if (!File.Exists(commonShortcutPath))
                    {
                        commonShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), shortcutName);

                    }
                }
            }
            if (!File.Exists(commonShortcutPath)) return null;
            return commonShortcutPath;
        }
    }
}
