/*
 * Carries out installer actions chosen by the first command-line argument. /Install unpacks
 * publish.7z into the application folder and copies setup files from the installer's Pack folder.
 * /Commit removes the archive and writes desktop and Start menu shortcuts. /Uninstall asks whether
 * to empty the MySQL tables, stops the web service and deletes the installed files. Every step
 * records progress in the shared RuntimeLog, which Run saves to logs\eWeb.log. An install failure
 * is shown to the user and rethrown, while commit and uninstall failures are only logged.
 */
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Models;
using Infrastructure.Shared.MessageBoxs;
using Microsoft.Win32;
using SharpCompress.Archives;
using SharpCompress.Common;
using SharpCompress.Readers;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Sockets;
using System.Security.Principal;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Web.Setups
{
    public static class CustomAction
    {

        /// <summary>
        /// Shared across this class and also used by AppSettingsXService, so log lines from both
        /// end up in the same eWeb.log.
        /// </summary>
        public static DotnetRuntimeHelper DotnetRuntimeHelper { get; set; } = new DotnetRuntimeHelper();

        /// <summary>
        /// Only its file name without extension is used, to name the shortcut and its icon.
        /// </summary>
        public static string MainApp { get; set; } = AppContext.BaseDirectory + "\\eWeb.exe";
        public static void Run(string[] args)
        {
            DotnetRuntimeHelper.RuntimeLog.AppendLine("args:" + string.Join(' ', args));
            // Arguments are compared exactly and case-sensitively, and only the first one selects
            // an action.
            if (args != null && args.Length >= 1 && args[0] == "/Install")
            {
                try
                {
                    // Extraction reports failure as a returned exception instead of throwing.
                    // Rethrowing it here sends it through the same message box and log path as any
                    // other install error. CopyFiles runs only after extraction succeeded or when
                    // no archive existed.
                    var r = ExtractPublish7zFiles(false);
                    if (r is not null)
                    {
                        throw r;
                    }
                    CopyFiles(args);
                }
                catch (Exception ex)
                {
                    MessageBoxNativeX.ShowError(ex.Message);
                    DotnetRuntimeHelper.RuntimeLog.AppendLine(ex.ToString());
                    DotnetRuntimeHelper.SaveRuntimeLog(Path.Combine(AppContext.BaseDirectory, "logs", "eWeb.log"));
                    // The log is saved here because the save at the end of Run is not reached on
                    // this path.
                    throw;
                }
            }

            if (args != null && args.Length >= 1 && args[0] == "/Commit")
            {
                try
                {
                    CustomAction.DeletePublish7Z();
                    CustomAction.ChangeShortcut();
                }
                catch (Exception ex)
                {
                    DotnetRuntimeHelper.RuntimeLog.AppendLine(ex.Message);
                }



            }
            if (args != null && args.Length >= 1 && args[0] == "/Uninstall")
            {
                try
                {
                    // An exception escaping one step skips the steps after it, and only its
                    // message is logged.
                    CustomAction.EmptyDatabase();
                    NssmHelper.StopWebService();
                    CustomAction.ClearSetupFiles();
                }
                catch (Exception ex)
                {
                    DotnetRuntimeHelper.RuntimeLog.AppendLine(ex.Message);
                }
            }
            // Reached for /Commit, /Uninstall and any other argument, and saves the log collected
            // so far.
            DotnetRuntimeHelper.SaveRuntimeLog(Path.Combine(AppContext.BaseDirectory, "logs", "eWeb.log"));
        }

        static void CopyFiles(string[] args)
        {
            // Expects the second argument in the form /SourceDir=<path>, with the prefix removed
            // case-insensitively. For example, /SourceDir=D:\Setup gives D:\Setup, and files are
            // then read from D:\Setup\Pack. A missing or blank value ends the method before
            // anything is copied.
            if (args.Length < 2) { return; }
            var sourdir = args[1].Replace("/SourceDir=", "", System.StringComparison.OrdinalIgnoreCase);
            if (string.IsNullOrWhiteSpace(sourdir))
            {
                return;
            }
            FileHelper.RemoveFolderReadonly(Path.Combine(sourdir, "Pack"));
            if (File.Exists(Path.Combine(sourdir, "Pack", "SetupConfig.json")))
            {
                // An existing SetupConfig.json in the base directory is overwritten.
                File.Copy(Path.Combine(sourdir, "Pack", "SetupConfig.json"), Path.Combine(AppContext.BaseDirectory, "SetupConfig.json"), true);
            }
            if (Directory.Exists(Path.Combine(sourdir, "Pack", "Resources")))
            {
                if (!Directory.Exists(Path.Combine(AppContext.BaseDirectory, "Resources")))
                {
                    Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Resources"));
                }
                // Only files directly inside Pack\Resources are copied; subfolders are not. Files
                // with the same name are overwritten.
                foreach (var item in Directory.GetFiles(Path.Combine(sourdir, "Pack", "Resources")))
                {
                    File.Copy(item, Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetFileName(item)), true);
                }
            }
            FileFolderAccessControlHelper.AddSecurityControll2Folder(AppContext.BaseDirectory);
        }

        /// <summary>
        /// Returns null when extraction succeeded or when there is no publish.7z, and otherwise an
        /// exception describing the failure. It never throws, because every exception is caught and
        /// returned.
        /// </summary>
        public static Exception? ExtractPublish7zFiles(bool use7Zr = false)
        {
            try
            {
                var publish7z = Path.Combine(AppContext.BaseDirectory, "publish.7z");
                if (!File.Exists(publish7z))
                {
                    return null;
                }
                if (use7Zr == false)
                {
                    using (var archive = ArchiveFactory.OpenArchive(publish7z))
                    {
                        var options = new ExtractionOptions()
                        {
                            ExtractFullPath = true,
                            Overwrite = true
                        };
                        using (var reader = archive.ExtractAllEntries())
                        {
                            // ExtractFullPath keeps the archive's folder layout under the base
                            // directory, and Overwrite replaces files already there.
                            reader.WriteAllToDirectory(AppContext.BaseDirectory, options);
                        }
                    }
                    // The archive is deleted only after a successful extraction, so a failed run
                    // leaves it in place.
                    DeletePublish7Z(publish7z);
                    return null;
                }
                var _7zrPath = Path.Combine(AppContext.BaseDirectory, "Resources", "7zr.exe");
                if (!File.Exists(_7zrPath))
                {
                    return new Exception("Error: " + _7zrPath + " not found.");
                }
                // The -xr!7zr.exe switch keeps any archive entry named 7zr.exe from being
                // extracted, so the tool in Resources is not replaced from the archive. A false
                // result from the helper becomes the generic failure below.
                if (DotnetRuntimeHelper.Extract7ZFile(_7zrPath, publish7z, AppContext.BaseDirectory, " -xr!7zr.exe"))
                {
                    DeletePublish7Z(publish7z);
                    return null;
                }
                return new Exception("Extract Publish.7z Files fail");
            }
            catch (Exception ex)
            {
                return ex;
            }
        }
        /// <summary>
        /// With no argument, the default publish.7z in the base directory is used. A missing file
        /// is not an error, and delete failures are appended to the log rather than thrown.
        /// </summary>
        public static void DeletePublish7Z(string? publish7Z = null)
        {
            try
            {
                if (publish7Z is null)
                {
                    publish7Z = Path.Combine(AppContext.BaseDirectory, "publish.7z");
                }
                if (File.Exists(publish7Z) == false)
                {
                    return;
                }
                File.Delete(publish7Z);
            }
            catch (Exception ex)
            {
                DotnetRuntimeHelper.RuntimeLog.Append("DeletePublish7Z:" + ex.Message + Environment.NewLine);
            }
        }

        static void ClearSetupFiles()
        {
            // The recursive delete stops at the first entry it cannot remove and leaves the rest
            // in place. The second pass then deletes the remaining files one by one. That pass
            // also ends at its first failure and removes no folders, and all errors from both are
            // ignored.
            try
            {
                //先删除文件夹
                Directory.Delete(AppContext.BaseDirectory, true);
            }
            catch (Exception)
            {
            }

            try
            {
                //将文件夹内所有文件删掉
                foreach (var item in Directory.GetFiles(AppContext.BaseDirectory, "*.*", SearchOption.AllDirectories))
                {
                    File.Delete(item);
                }
            }
            catch (Exception)
            {
            }
        }

        static string? GetMysqldPath()
        {
            string? mysqldPath = null;
            // Checks ready fixed drives in the order DriveInfo returns them. It returns the first
            // drive's path where ObdaNo.Databases\mysql-5.7.10-win32\bin\mysqld.exe exists, or
            // null when no drive has it.
            var drives = DriveInfo.GetDrives().Where(driveInfo => driveInfo != null && driveInfo.IsReady && driveInfo.DriveType == DriveType.Fixed).ToList();

            foreach (DriveInfo info in drives)
            {
                mysqldPath = info.Name + "\\ObdaNo.Databases\\mysql-5.7.10-win32\\bin\\mysqld.exe";
                if (File.Exists(mysqldPath))
                {
                    return mysqldPath;
                }
            }
            return null;
        }

        static void ChangeShortcut()
        {
            try
            {
                string appName = Path.GetFileNameWithoutExtension(MainApp);
                string iconPath = Path.Combine(AppContext.BaseDirectory, "Resources", appName + ".ico");//目标图标地址
                // Does nothing without Resources\eWeb.ico, since both shortcuts use it as their
                // icon.
                if (File.Exists(iconPath) == false)
                {
                    return;
                }
                var shortcutName = appName + ".lnk";
                var setupConfig = SetupConfig.Load();
                // The shortcut is named after the application unless SetupConfig gives
                // CuxServerSoftWareName. For example, a name of Lock Server gives Lock Server.lnk
                // on the desktop and Lock Server\Lock Server.lnk under Programs.
                if (setupConfig.CuxServerSoftWareName.IsNotNullOrEmpty())
                {
                    shortcutName = setupConfig.CuxServerSoftWareName + ".lnk";
                }
                string desktopShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), shortcutName);//快捷方式的路径

                // Looks for an existing shortcut on the all-users desktop, then in the user's
                // desktop folders. If none is found, a new one is created on the all-users
                // desktop.
                if (!File.Exists(desktopShortcutPath))
                {
                    desktopShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), shortcutName);
                    if (!File.Exists(desktopShortcutPath))
                    {
                        desktopShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), shortcutName);
                        if (!File.Exists(desktopShortcutPath))
                        {
                            desktopShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), shortcutName);
                        }
                    }
                }
                {
                    // An existing shortcut is loaded so that properties not set below keep their
                    // values; otherwise a new one is built. Target, working folder, icon and
                    // description are rewritten either way.
                    using (var link = File.Exists(desktopShortcutPath) == false ? new WindowsShortcutFactory.WindowsShortcut() : WindowsShortcutFactory.WindowsShortcut.Load(desktopShortcutPath))
                    {

                        link.WorkingDirectory = AppContext.BaseDirectory;
                        link.Path = Path.Combine(AppContext.BaseDirectory, "eWeb.exe");
                        link.IconLocation = iconPath;
                        link.Description = Path.GetFileNameWithoutExtension(shortcutName);
                        link.Save(desktopShortcutPath);
                        DotnetRuntimeHelper.RuntimeLog.AppendLine($"desktopShortcutPath: {desktopShortcutPath}");
                    }

                    // Uses the same search for the Start menu: all-users Programs, then the user's
                    // Programs, falling back to all-users. Each path is in a subfolder named after
                    // the shortcut.
                    string programsShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), Path.GetFileNameWithoutExtension(shortcutName), shortcutName);
                    if (!File.Exists(programsShortcutPath))
                    {
                        programsShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), Path.GetFileNameWithoutExtension(shortcutName), shortcutName);
                        if (!File.Exists(programsShortcutPath))
                        {
                            programsShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), Path.GetFileNameWithoutExtension(shortcutName), shortcutName);
                        }
                    }

                    // The subfolder is created first because the shortcut file is saved inside it.
                    if (!Directory.Exists(Path.GetDirectoryName(programsShortcutPath)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(programsShortcutPath));
                    }

                    using (var link = File.Exists(programsShortcutPath) == false ? new WindowsShortcutFactory.WindowsShortcut() : WindowsShortcutFactory.WindowsShortcut.Load(programsShortcutPath))
                    {

                        link.WorkingDirectory = AppContext.BaseDirectory;
                        link.Path = Path.Combine(AppContext.BaseDirectory, "eWeb.exe");
                        link.IconLocation = iconPath;
                        link.Description = Path.GetFileNameWithoutExtension(shortcutName);
                        link.Save(programsShortcutPath);
                        DotnetRuntimeHelper.RuntimeLog.AppendLine($"programsShortcutPath: {programsShortcutPath}");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged in full and skips whatever shortcut work remains.
                DotnetRuntimeHelper.RuntimeLog.AppendLine(ex.ToString());
            }
        }

        public static void EmptyDatabase()
        {
            try
            {
                // Declining the prompt returns before anything runs.
                if (MessageBoxNativeX.ShowConfirm(Languages.EmptyDatabases) == false)
                {
                    return;
                }

                // mysql.exe is expected in the same bin folder as mysqld.exe. When no mysqld is
                // found, GetDirectoryName(null) gives null and the path becomes just \mysql.exe,
                // which fails the check below.
                string mysqlPath = Path.GetDirectoryName(GetMysqldPath()) + "\\mysql.exe";
                if (File.Exists(mysqlPath) == false)
                {
                    DotnetRuntimeHelper.RuntimeLog.AppendLine("empty database datas error:mysqlPath not found");
                    return;
                }
                // The decrypted text is placed verbatim on the command line, between the client
                // path and the quoted statements.
                var password = AESHelper.DecryptAES("ENCRYPTED_MYSQL_ARGUMENTS_PLACEHOLDER", "AES_KEY_PLACEHOLDER", "AES_IV_PLACEHOLDER");
                // Runs the client once with a single quoted batch that truncates each listed
                // table, removing all rows while keeping the table definitions.
                var emptyDatabasedResult = CmdHelper.ExecuteCmd(
                    $"{mysqlPath} {password} \"" +
                    "truncate table areainfo;truncate table billinfo;truncate table billrooms;truncate table building;truncate table buildinglayer;" +
                    "truncate table cardconsumeorders;truncate table cardconsumerecords;truncate table cardconsumetype;truncate table cardstate;" +
                    "truncate table cardusersinfo; truncate table customertype; truncate table databasebackuplog; truncate table department; " +
                    "truncate table employees; truncate table fidelioclients; truncate table fideliokeycoders; truncate table keycardreplaceno; " +
                    "truncate table lastbillno; truncate table makecardrecord; truncate table needforissuecard; truncate table openlockrecord; " +
                    "truncate table pmscheckoutorder; truncate table readers;truncate table roomcardcodelist; truncate table roomcardcodelist_history; " +
                    "truncate table roominfo; truncate table roominfolog; truncate table roomtype; truncate table syscardconsumepower; truncate table syslog; " +
                    "truncate table sysoperatorbuildingpower; truncate table sysoperatorpower; truncate table systemregister; " +
                    "truncate table sysvardefine; truncate table tenant; truncate table tenantsynclog; truncate table tenanttablelog; truncate table workstation;" +
                    "\""
                    );
                // Success is logged whenever the error output is empty; the standard output is not
                // inspected.
                if (string.IsNullOrWhiteSpace(emptyDatabasedResult.error) == false)
                {
                    DotnetRuntimeHelper.RuntimeLog.AppendLine("empty database datas result:" + emptyDatabasedResult.error);
                }
                else
                {
                    DotnetRuntimeHelper.RuntimeLog.AppendLine("empty database datas result: successful");
                }
            }
            catch (Exception ex)
            {
                DotnetRuntimeHelper.RuntimeLog.AppendLine("empty database datas result:" + ex.Message);
            }

        }


        /// <summary>
        /// Deletes the whole ObdaNo.Databases folder, the parent of the MySQL folder, on every
        /// fixed drive where it is found.
        /// </summary>
        public static void DeleteDatabase()
        {
            try
            {
                // Only ready fixed drives are checked, so removable and network drives are
                // skipped.
                var drives = DriveInfo.GetDrives().Where(driveInfo => driveInfo != null && driveInfo.IsReady && driveInfo.DriveType == DriveType.Fixed).ToList();
                foreach (DriveInfo info in drives)
                {
                    var path = info.Name + "\\ObdaNo.Databases\\mysql-5.7.10-win32";
                    if (Directory.Exists(path))
                    {
                        Directory.Delete(Path.GetDirectoryName(path), true);
                        DotnetRuntimeHelper.RuntimeLog.AppendLine("DeleteDatabase ok");
                    }
                }
            }
            catch (Exception ex)
            {
                // The first failure ends the loop, so drives after it are not checked.
                DotnetRuntimeHelper.RuntimeLog.AppendLine("DeleteDatabase error: " + ex.Message);
            }


        }
    }
    public class Languages
    {

        public static bool IsChinese()
        {
            // Any UI culture whose name starts with zh, such as zh-CN or zh-TW, counts as Chinese.
            return System.Globalization.CultureInfo.CurrentUICulture.Name.StartsWith("zh", StringComparison.OrdinalIgnoreCase);
        }
        public static string EmptyDatabases
        {
            get
            {
                // Used by EmptyDatabase as its confirmation prompt, with the text following the UI
                // culture of the running process.
                return IsChinese() ? "是否要清空数据库数据?\r\n★ 请注意清空后数据将永久删除"
                    : "Do you want to empty database data?\r\n★ Please note that the data will be permanently deleted after emptying";
            }
        }

    }
}
