/*
 * Edits one MSI package in place through the Windows Installer COM automation objects, kept in
 * static state shared by every caller. The first getter or updater opens the database in transact
 * mode, and all later edits go into that one transaction until CommitMsiDatabase writes it,
 * releases both COM objects and clears them so the next call opens it again. Any failure goes to
 * ShowErrorAndKill, which shows the installer's last error text with the message and ends the
 * process. ChangeLanguage applies the language-related table edits in a fixed order and then
 * records the chosen culture in the setup configuration.
 */
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.Helpers;
using System.Globalization;
using System.Runtime.InteropServices;
using Winform.Base.Shared.Helpers;
using WindowsInstaller;

namespace Setup
{
    public static partial class MisDatabaseHelper
    {
        private static Installer? _installer;

        public static Database? MisDatabase { get; set; }

        /// <summary>
        /// Does nothing while a database is open, so a different msiFile is ignored until the
        /// database has been committed; a missing ProgID or failed creation shows an error and
        /// leaves MisDatabase null.
        /// </summary>
        public static void InitMisDatabase(string msiFile)
        {
            try
            {
                if (MisDatabase != null)
                {
                    return;
                }
                var type = Type.GetTypeFromProgID("WindowsInstaller.Installer");
                if (type == null)
                {
                    MessageBoxX.ShowError("InitDatabase failed");
                    return;
                }
                _installer = Activator.CreateInstance(type) as Installer;
                if (_installer != null)
                {
                    MisDatabase = _installer.OpenDatabase(msiFile, WindowsInstaller.MsiOpenDatabaseMode.msiOpenDatabaseModeTransact);
                }
                else
                {
                    MessageBoxX.ShowError("InitDatabase failed");
                }
            }
            catch (Exception ex)
            {
                ShowErrorAndKill(ex.Message);
            }
        }


        public static void CommitMsiDatabase(bool showError = true)
        {
            try
            {
                if (MisDatabase == null)
                {
                    return;
                }
                MisDatabase.Commit();
                // FinalReleaseComObject drops any remaining wrapper references to zero, and the
                // fields are cleared so InitMisDatabase reopens the package next time.
                Marshal.ReleaseComObject(MisDatabase);
                Marshal.FinalReleaseComObject(MisDatabase);
                MisDatabase = null;
                if (_installer != null)
                {
                    Marshal.ReleaseComObject(_installer);
                    Marshal.FinalReleaseComObject(_installer);
                    _installer = null;
                }
            }
            catch (Exception ex)
            {
                // With showError false, a failed commit is swallowed, and the finally block still
                // forces a collection.
                if (showError)
                {
                    ShowErrorAndKill(ex.Message);
                }
            }
            finally
            {
                MainView.CollectGC();
            }
        }

        public static void ShowErrorAndKill(string message)
        {
            // A null last error adds nothing to the message, and Exit(-1) ends the process.
            MessageBoxX.ShowError(GetLastError() + message);
            Environment.Exit(-1);
            ProcessHelper.KillMyself();
        }

        /// <summary>
        /// Returns field 0 of the installer's last error record plus a newline, or null when no
        /// installer exists, no record is available or the call throws.
        /// </summary>
        private static string? GetLastError()
        {
            try
            {
                var record = _installer?.LastErrorRecord();
                if (record != null)
                {
                    return record[0] + "\n";
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string GetProperty(string msiFile, string propertyName)
        {
            try
            {
                if (MisDatabase == null)
                {
                    InitMisDatabase(msiFile);
                }
                if (MisDatabase == null)
                {
                    ShowErrorAndKill("InitDatabase failed");
                    return string.Empty;
                }
                // Queries with a one-field parameter record; for a missing property Fetch returns
                // null, reading it throws, and the catch ends the process.
                var view = MisDatabase.OpenView("SELECT Value FROM Property WHERE Property = ?");
                var parameters = _installer!.CreateRecord(1);
                parameters[1] = propertyName;
                view.Execute(parameters);
                var record = view.Fetch();
                var result = record[1];
                view.Close();
                return result;
            }
            catch (Exception ex)
            {
                ShowErrorAndKill(ex.Message);
                return string.Empty;
            }

        }

        /// <summary>
        /// Every edit joins the same open transaction, and the configuration file is written at
        /// once, unlike the package changes, which wait for the commit.
        /// </summary>
        public static void ChangeLanguage(string msiFile, string msiID)
        {
            UpdateControl(msiFile);
            UpdateDialog(msiFile);
            UpdateRadioButton(msiFile);
            UpdateUIText(msiFile);
            UpdateFontSize(msiFile);
            UpdateSetupConfigLang(msiID);
        }

        public static void UpdateFontSize(string msiFile)
        {
            try
            {
                if (MisDatabase == null)
                {
                    InitMisDatabase(msiFile);
                }
                if (MisDatabase == null)
                {
                    ShowErrorAndKill("InitDatabase failed");
                    return;
                }

                // Column 3, the Size column of the standard TextStyle table, is set to 10 on both
                // named styles and updated in place; if neither row exists, the loop ends at once.
                var view = MisDatabase.OpenView("SELECT * FROM TextStyle where TextStyle='VSI_MS_Sans_Serif13.0_0_0' or TextStyle='MS_Sans_Serif__8_0' ");
                view.Execute();
                while (true)
                {
                    var record = view.Fetch();
                    if (record == null) break;
                    record.set_IntegerData(3, 10);
                    view.Modify(MsiViewModify.msiViewModifyUpdate, record);
                }


                view.Close();
            }
            catch (Exception ex)
            {
                ShowErrorAndKill(ex.Message);
            }
        }

        /// <summary>
        /// Stores the current UI culture name, such as "fr-FR", so for these two packages it
        /// depends on the culture the language combo box set.
        /// </summary>
        public static void UpdateSetupConfigLang(string msiID)
        {
            if (msiID != "obdaNo" && msiID != "eWeb")
            {
                return;
            }
            var setupConfig = SetupConfig.Load(AppContext.BaseDirectory + "\\Setup\\Pack\\SetupConfig.json");
            setupConfig.LanguageCode = CultureInfo.CurrentUICulture.Name;
            setupConfig.Save();
        }
    }
}
