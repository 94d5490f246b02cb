/*
 * Runs the installer's custom actions, chosen by the first argument. /Install unpacks publish.7z
 * into the app directory, then copies configuration, resources and runtimes from the setup source.
 * /Commit removes the archive and rewrites the desktop and Start-menu shortcuts. /Uninstall stops
 * the app and deletes the app directory. /Rollback does nothing here beyond logging its arguments
 * and saving the log. Install failures are shown, logged and rethrown, while Commit and Uninstall
 * failures are only logged. Every step writes to the RuntimeLog of the shared static
 * DotnetRuntimeHelper.
 */
using Infrastructure.Shared.Configs;
using ObdaNo.Domain.Shared;
using SharpCompress.Archives;
using SharpCompress.Archives.SevenZip;
using SharpCompress.Common;
using SharpCompress.Readers;
using System.IO;
using System.Text.Json.Serialization;
using System.Windows;
using WindowsShortcutFactory;
using Infrastructure.Shared.Helpers;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security;
using Infrastructure.Shared.MessageBoxs;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Mvvm.DependencyInjection;
using ObdaNo.Shared.Services;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Client.Setups;

/// <summary>
/// Installer entry points. Each step writes to RuntimeLog, and the log is always saved to
/// logs\obdaNo.log under the app directory.
/// </summary>
public static class CustomAction
{
    /// <summary>
    /// Static and shared by every step, so its RuntimeLog collects messages from the whole run
    /// until Run saves it.
    /// </summary>
    public static DotnetRuntimeHelper DotnetRuntimeHelper { get; set; } = new DotnetRuntimeHelper();
    /// <summary>
    /// Only its file name is used, by ChangeShortcut, to name the icon file and the default
    /// shortcut.
    /// </summary>
    public static string MainApp { get; set; } = AppContext.BaseDirectory + @"\obdaNo.exe";

    /// <summary>
    /// Run CustomAction
    /// </summary>
    public static void Run(string[] args)
    {
        DotnetRuntimeHelper.RuntimeLog.AppendLine("args:" + string.Join(' ', args));

        //Install
        if (args != null && args.Length >= 1 && args[0] == "/Install")
        {
            try
            {
                //Extract Publish.7z Files
                var ex = CustomAction.ExtractPublish7zFiles();
                // ExtractPublish7zFiles reports failure by returning the exception. Throwing it
                // here skips CopyFiles and sends it to the catch below.
                if (ex != null)
                {
                    throw ex;
                }

                // Copy Files from DataDir to targetDirFolder
                CopyFiles(args);
            }
            catch (Exception ex)
            {
                MessageBoxNativeX.ShowError(ex.Message);// Show messagebox in CustomAction
                DotnetRuntimeHelper.RuntimeLog.AppendLine(ex.Message);

                //Save Log
                var logDirPath = Path.Combine(AppContext.BaseDirectory, "logs");
                DotnetRuntimeHelper.SaveRuntimeLog(Path.Combine(logDirPath, "obdaNo.log"));

                // Rethrowing skips the log save at the end of Run, which is why the log is saved
                // here first. The exception then leaves Run to its caller.
                throw;
            }
        }

        //Commit
        if (args != null && args.Length >= 1 && args[0] == "/Commit")
        {
            try
            {
                // Also removes an archive that is still present after Install. Errors from the
                // delete are logged inside DeletePublish7Z.
                DeletePublish7Z();
                ChangeShortcut();
            }
            catch (Exception ex)
            {
                DotnetRuntimeHelper.RuntimeLog.AppendLine(ex.Message);
            }
        }

        //Uninstall
        if (args != null && args.Length >= 1 && args[0] == "/Uninstall")
        {
            try
            {
                ProcessHelper.KillProcess("obdaNo");
                ClearSetupFiles();
            }
            catch (Exception ex)
            {
                DotnetRuntimeHelper.RuntimeLog.AppendLine(ex.Message);
            }
        }

        // Reached for every argument, including /Rollback and unknown ones, and after Commit or
        // Uninstall errors. A failed Install never gets here because it rethrows.
        var dirPath = Path.Combine(AppContext.BaseDirectory, "logs");
        DotnetRuntimeHelper.SaveRuntimeLog(Path.Combine(dirPath, "obdaNo.log"));
    }

    /// <summary>
    /// Extract Files From publish.7z
    /// if success
    ///  then delete publish.7z and return null
    /// if fail
    ///  then return the exception
    /// </summary>
    /// <param name="use7Zr"></param>
    public static Exception? ExtractPublish7zFiles(bool use7Zr = false)
    {
        try
        {
            var publish7ZPath = Path.Combine(AppContext.BaseDirectory, "publish.7z");
            var targetDir = AppContext.BaseDirectory;

            // 如果publish7ZFilePath 不存，表示程序更新的时候要么添加文件 要么修改文件 ,直接拷贝文件就可以了
            if (!File.Exists(publish7ZPath))
            {
                // Returning null counts as success, so Run goes straight on to CopyFiles.
                return null; //更新程序执行完文件替换后会自动拷贝
            }

            if (!use7Zr)
            {
                #region 使用SharpCompress

                // Every entry is streamed into the app directory, keeping folder paths and
                // overwriting existing files. The archive is deleted only after all entries are
                // written.
                using (var archive = ArchiveFactory.OpenArchive(publish7ZPath))
                using (var reader = archive.ExtractAllEntries())// Extract all
                {
                    reader.WriteAllToDirectory(targetDir, new ExtractionOptions()
                    {
                        ExtractFullPath = true,
                        Overwrite = true
                    });
                }

                #endregion

                DeletePublish7Z(publish7ZPath);

                return null;
            }
            else
            {
                string _7zrPath = Path.Combine(AppContext.BaseDirectory, "Resources", "7zr.exe");
                if (!File.Exists(_7zrPath))
                {
                    return new Exception("Error: " + _7zrPath + " not found.");
                }

                // 提取publish7z
                if (DotnetRuntimeHelper.Extract7ZFile(_7zrPath, publish7ZPath, targetDir, " -xr!7zr.exe"))
                {
                    DeletePublish7Z(publish7ZPath);
                    return null;
                }
                else
                {
                    // A false result carries no detail, so only this generic message reaches the
                    // caller.
                    return new Exception("Extract Publish.7z Files fail");
                }
            }
        }
        catch (Exception ex)
        {
            // Every failure, including errors opening or writing the archive, is returned rather
            // than thrown.
            return ex;
        }
    }

    /// <summary>
    /// With no path given, publish.7z in the app directory is used. Errors are logged and never
    /// thrown, so callers can run it unconditionally.
    /// </summary>
    public static void DeletePublish7Z(string? publish7Z = null)
    {
        try
        {
            if (publish7Z == null)
            {
                publish7Z = Path.Combine(AppContext.BaseDirectory, "publish.7z");
            }

            if (File.Exists(publish7Z))
            {
                File.Delete(publish7Z);
            }
        }
        catch (Exception ex)
        {
            DotnetRuntimeHelper.RuntimeLog.Append("DeletePublish7Z:" + ex.Message + Environment.NewLine);
        }
    }

    /// <summary>
    /// Copy Files From SourceDir to mainAppDir
    /// Copy Files:
    /// 
    /// Pack/UserConfig.json ->  %ProgramData%/obdaNo/UserConfig.json(不覆盖, 仅更新服务器地址)
    /// Pack/SetupConfig.json -> AppContext.BaseDirectory/SetupConfig.json
    /// Pack/Resources/ -> AppContext.BaseDirectory/Resources/
    /// Pack/Runtimes/ -> AppContext.BaseDirectory/Runtimes/
    /// </summary>
    public static void CopyFiles(string[] args)
    {
        // Expects args[1] in the form /SourceDir=<path>, so "/SourceDir=D:\Setup" gives
        // "D:\Setup". With fewer than two arguments or a blank path, nothing is copied and no
        // access control is changed.
        if (args.Length < 2)
        {
            return;
        }

        string? sourceDirPath = args[1].Replace("/SourceDir=", "", StringComparison.OrdinalIgnoreCase);
        if (string.IsNullOrWhiteSpace(sourceDirPath))
        {
            return;
        }

        //Reset ReadOnly
        FileHelper.RemoveFolderReadonly(Path.Combine(sourceDirPath, "Pack"));

        // UserConfig.json, if not exists will copy, improve if User download silent setup from Website, will lost UserConfig.json
        var appDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "obdaNo");
        // The folder must exist before the copy or write below.
        if (!Directory.Exists(appDataFolderPath))
        {
            Directory.CreateDirectory(appDataFolderPath);
        }

        var userConfigPath = Path.Combine(appDataFolderPath, "UserConfig.json");
        var userConfigSourcePath = Path.Combine(sourceDirPath, "Pack", "UserConfig.json");
        if (File.Exists(userConfigSourcePath))
        {
            // A fresh install gets the packaged file as it is. An existing file keeps every
            // setting except RemoteServerIpList, RemoteServerIp and RemoteServerPort, which are
            // taken from the package. For example, a user's LanguageCode stays, while the server
            // address follows the new package.
            if (!File.Exists(userConfigPath))
            {
                File.Copy(userConfigSourcePath, userConfigPath);
            }
            else
            {
                var sourceUserConfig = JsonHelper.ToObject<UserConfig>(FileHelper.ReadAllText(userConfigSourcePath));
                var currentUserConfig = JsonHelper.ToObject<UserConfig>(FileHelper.ReadAllText(userConfigPath));
                currentUserConfig.RemoteServerIpList = sourceUserConfig.RemoteServerIpList;
                currentUserConfig.RemoteServerIp = sourceUserConfig.RemoteServerIp;
                currentUserConfig.RemoteServerPort = sourceUserConfig.RemoteServerPort;
                FileHelper.WriteAllText(userConfigPath, JsonHelper.ToJson(currentUserConfig));
            }
        }
        // Runs whether the file was just copied, merged or left untouched. The helpers report
        // errors as strings, and these are only logged.
        if (File.Exists(userConfigPath))
        {
            // Grant users access to UserConfig.json
            var err = FileFolderAccessControlHelper.AddSecurityControll2File(userConfigPath);
            if (!string.IsNullOrEmpty(err))
            {
                DotnetRuntimeHelper.RuntimeLog.AppendLine(err);
            }

            //Reset ReadOnly
            err = FileHelper.RemoveFileReadonly(userConfigPath);
            if (!string.IsNullOrEmpty(err))
            {
                DotnetRuntimeHelper.RuntimeLog.AppendLine(err);
            }
        }

        //SetupConfig.json
        var setupConfigSourcePath = Path.Combine(sourceDirPath, "Pack", "SetupConfig.json");
        var setupConfigAppPath = Path.Combine(AppContext.BaseDirectory, "SetupConfig.json");
        // Unlike UserConfig.json, SetupConfig.json is always overwritten from the package.
        if (File.Exists(setupConfigSourcePath)) { File.Copy(setupConfigSourcePath, setupConfigAppPath, true); }

        // Copy All Resources files replace mainAppFolder
        if (Directory.Exists(Path.Combine(sourceDirPath, "Pack", "Resources")))
        {
            if (!Directory.Exists(Path.Combine(AppContext.BaseDirectory, "Resources")))
            {
                Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Resources"));
            }
            // Only the top-level files of Pack\Resources are copied, each overwriting a file of
            // the same name. Subfolders are not descended into.
            foreach (var file in Directory.GetFiles(Path.Combine(sourceDirPath, "Pack", "Resources")))
            {
                File.Copy(file, Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetFileName(file)), true);
            }
        }

        // Copy All Runtimes files replace mainAppFolde
        if (Directory.Exists(Path.Combine(sourceDirPath, "Pack", "Runtimes")))
        {
            // Unlike Resources, the whole Runtimes tree is handed to FileHelper.CopyDirectory.
            FileHelper.CopyDirectory(Path.Combine(sourceDirPath, "Pack", "Runtimes"), Path.Combine(AppContext.BaseDirectory, "Runtimes"));
        }

        // auto add acl control to grant user.acl
        FileFolderAccessControlHelper.AddSecurityControll2Folder(AppContext.BaseDirectory);
    }

    /// <summary>
    /// Delete all files of the application directory
    /// </summary>
    public static void ClearSetupFiles()
    {
        try
        {
            // Deletes the app directory recursively. Failures such as locked files are swallowed,
            // so the pass below still runs.
            Directory.Delete(AppContext.BaseDirectory, true);
        }
        catch (Exception)
        {
        }

        //Delete Files
        try
        {
            // Second pass: files the recursive delete left behind are deleted one by one. The
            // first file that fails ends this pass silently.
            string[] files = Directory.GetFiles(AppContext.BaseDirectory, @"*.*", SearchOption.AllDirectories);
            foreach (string file in files)
            {
                File.Delete(file);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// 改变应用程序的图标（快捷方式）
    /// </summary>
    public static void ChangeShortcut()
    {
        try
        {
            //Set desktop icon and text
            string mainAppExe = Path.GetFileNameWithoutExtension(MainApp);
            // Without Resources\obdaNo.ico, no shortcut is touched.
            string appIcon = Path.Combine(AppContext.BaseDirectory, @"Resources", $"{mainAppExe}.ico");
            if (!File.Exists(appIcon)) { return; }

            //LnkFile name from SetupConfig
            var lnkFileName = $"{mainAppExe}.lnk";
            var setupConfig = SetupConfig.Load();
            // A custom name in SetupConfig renames the shortcut, so CuxSoftWareName "Demo" gives
            // Demo.lnk. Otherwise the name is obdaNo.lnk.
            if (Z.ExtensionMethods.VB.Extensions_507.IsNotNullOrEmpty(setupConfig.CuxSoftWareName))
            {
                lnkFileName = $"{setupConfig.CuxSoftWareName}.lnk";
            }

            // Re-Create Desktop Shortcut
            var desktopShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), lnkFileName);
            // Looks for an existing shortcut on the all-users desktop, then in the user's desktop
            // directory, then in the Desktop folder. If none exists, the path falls back to the
            // all-users desktop, where a new shortcut is created.
            if (!File.Exists(desktopShortcutPath))
            {
                desktopShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), lnkFileName);
                if (!File.Exists(desktopShortcutPath))
                {
                    desktopShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), lnkFileName);
                    if (!File.Exists(desktopShortcutPath))
                    {
                        desktopShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), lnkFileName);
                    }
                }
            }
            // An existing shortcut is loaded and updated, otherwise a new one is built. Target,
            // working folder, icon and description are set either way.
            using var shortcut = (File.Exists(desktopShortcutPath) ? WindowsShortcut.Load(desktopShortcutPath!) : new WindowsShortcut());
            shortcut.WorkingDirectory = AppContext.BaseDirectory;
            shortcut.Path = Path.Combine(AppContext.BaseDirectory, "obdaNo.exe");
            shortcut.IconLocation = appIcon!;
            // The description is the shortcut name without .lnk, for example "Demo".
            shortcut.Description = Path.GetFileNameWithoutExtension(lnkFileName);
            shortcut.Save(desktopShortcutPath!);
            DotnetRuntimeHelper.RuntimeLog.AppendLine($"desktopShortcutPath: {desktopShortcutPath}");

            // Re-Create Programs Shortcut
            var programsShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), Path.GetFileNameWithoutExtension(lnkFileName), lnkFileName);
            // The Start-menu shortcut sits in a subfolder named after the shortcut, as in
            // Programs\Demo\Demo.lnk. The all-users menu is checked first, then the user's menu,
            // with the same all-users fallback as the desktop.
            if (!File.Exists(programsShortcutPath))
            {
                programsShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), Path.GetFileNameWithoutExtension(lnkFileName), lnkFileName);
                if (!File.Exists(programsShortcutPath))
                {
                    programsShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), Path.GetFileNameWithoutExtension(lnkFileName), lnkFileName);
                }
            }
            // The subfolder must exist before Save can write the file into it.
            if (!Directory.Exists(Path.GetDirectoryName(programsShortcutPath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(programsShortcutPath)!);
            }
            using var shortcut2 = (File.Exists(programsShortcutPath) ? WindowsShortcut.Load(programsShortcutPath!) : new WindowsShortcut());
            shortcut2.WorkingDirectory = AppContext.BaseDirectory;
            shortcut2.Path = Path.Combine(AppContext.BaseDirectory, "obdaNo.exe");
            shortcut2.IconLocation = appIcon!;
            shortcut2.Description = Path.GetFileNameWithoutExtension(lnkFileName);
            shortcut2.Save(programsShortcutPath!);
            DotnetRuntimeHelper.RuntimeLog.AppendLine($"programsShortcutPath: {programsShortcutPath}");
        }
        catch (Exception ex)
        {
            // Any failure is only logged, so Commit carries on and the log is still saved.
            DotnetRuntimeHelper.RuntimeLog.AppendLine(ex.ToString());
        }
    }
}
