/*
 * Drives the installer's first window, where the user picks a language and an install folder, then
 * patches the MSI package and hands it to a second copy of this executable. On load the combo box
 * is filled from LanguageHelper.GetCultures, and the default folder is worked out on a background
 * task. Choosing a language sets the UI culture and relabels the form. OK finds the package once,
 * caching MsiFile and MsiID, and then edits it through MisDatabaseHelper, whose database stays
 * open from the first GetProperty call until CommitMsiDatabase. It then restarts itself with
 * "RunMsi" and exits. F12 opens a password-checked configuration dialog for two package IDs.
 */
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Models;
using Microsoft.VisualBasic;
using System.Diagnostics;
using System.Globalization;
using Winform.Base.Shared.Helpers;
using Winform.Base.Shared.Views.Base;

namespace Setup
{
    public partial class MainView : ViewBase
    {
        /// <summary>
        /// Holds the cultures in the same order as the combo box items, and the handlers map a
        /// selected NativeName back to its culture Name through it.
        /// </summary>
        private List<LanguageModel> languageModels = [];
        public MainView()
        {
            InitializeComponent();
        }

        public override void LoadedEventHandle(object? sender, EventArgs e)
        {
            // Runs on the UI thread before the path task starts; setting SelectedItem here raises
            // SelectedIndexChanged, which relabels the form at once.
            InitLnag();
            // Runs off the UI thread; InitDefaultInstallPath marshals its result back with Invoke.
            _ = Task.Run(InitDefaultInstallPath);
            base.LoadedEventHandle(sender, e);
        }

        private void InitLnag()
        {
            languageModels = LanguageHelper.GetCultures();
            foreach (var l in languageModels)
            {
                cmbLanguages.Items.Add(l.NativeName);
            }
            var cmdArgs = Environment.GetCommandLineArgs();
            // A first argument such as "Lang.de-DE" becomes "de-DE" and must equal a culture Name
            // exactly; with no match SelectedItem is set to null, so no language is selected.
            if (cmdArgs.Length >= 2 && cmdArgs[1].Contains("Lang.", StringComparison.OrdinalIgnoreCase))
            {
                var langName = cmdArgs[1].Replace("Lang.", "", StringComparison.OrdinalIgnoreCase);
                var matchLang = languageModels.FirstOrDefault(l => l.Name == langName);
                cmbLanguages.SelectedItem = matchLang?.NativeName;
            }
            else
            {
                // Without that argument, the inherited GetMatchUICulture result is used, or else
                // the first listed culture.
                var matchLang = LanguageHelper.GetMatchUICulture(languageModels) ?? languageModels.FirstOrDefault();
                cmbLanguages.SelectedItem = matchLang?.NativeName;
            }
        }

        /// <summary>
        /// Does nothing when the selected name has no entry in languageModels.
        /// </summary>
        private async void cmbLanguages_SelectedIndexChanged(object? sender, EventArgs e)
        {
            var NativeName = cmbLanguages.SelectedItem as string;
            var language = languageModels.FirstOrDefault(l => l.NativeName == NativeName);
            if (language == null)
            {
                return;
            }
            CultureInfo.CurrentUICulture = new CultureInfo(language.Name);
            // Also becomes the default for threads created later, so work started after this point
            // runs under the chosen culture.
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture;
            LoadUiLang();
            // SetFlowDirection runs half a second after the relabel, not straight after it.
            await Task.Delay(500);
            SetFlowDirection();
        }

        /// <summary>
        /// The keys are the Chinese texts set in the designer, so a table without an entry leaves
        /// that text on the control.
        /// </summary>
        public void LoadUiLang()
        {
            Text = LanguageHelper.GetLang("安装");
            lblTitle.Text = LanguageHelper.GetLang("请选择安装期间要使用的语言");
            lblInstallPath.Text = LanguageHelper.GetLang("安装路径");
            btnOk.Text = LanguageHelper.GetLang("确定");
            btnClose.Text = LanguageHelper.GetLang("关闭");
        }

        /// <summary>
        /// Both stay null until GetMsiInfo succeeds, and after that they are reused for the rest of
        /// the session.
        /// </summary>
        private string? MsiFile { get; set; }
        private string? MsiID { get; set; }

        /// <summary>
        /// Only the top level of the Setup folder is searched and the first .msi found is used; the
        /// package ID is its ARPCOMMENTS property. Reading it opens the shared database in
        /// MisDatabaseHelper and leaves it open.
        /// </summary>
        private bool GetMsiInfo()
        {
            var setupDirectory = Path.Combine(AppContext.BaseDirectory, "Setup");
            if (!Directory.Exists(setupDirectory))
            {
                MessageBoxX.ShowError(LanguageHelper.GetLang("未找到安装包，请联系管理员。"), null);
                return false;
            }

            var msiFiles = Directory.GetFiles(setupDirectory, "*.msi");

            if (msiFiles.Length == 0)
            {
                MessageBoxX.ShowError(LanguageHelper.GetLang("未找到安装包，请联系管理员。"), null);
                return false;
            }
            MsiFile = msiFiles.First();
            MsiID = MisDatabaseHelper.GetProperty(MsiFile, "ARPCOMMENTS");
            return true;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                if (MsiFile == null)
                {
                    // Stops when the package or its ID can't be found; GetMsiInfo has already
                    // shown the error.
                    if (!GetMsiInfo() || MsiFile == null || MsiID == null)
                    {
                        return;
                    }
                }
                // Only the "eWeb" package asks for confirmation, and declining leaves the package
                // untouched.
                if (MsiID == "eWeb" && !MessageBoxX.ShowConfirm(LanguageHelper.GetLang("请注意,\r\n★这是服务端程序安装包!\r\n★请只在一台电脑（服务器）上安装本程序.")))
                {
                    return;
                }
                // All edits from here on are held in the open transaction until CommitMsiDatabase
                // writes them.
                MisDatabaseHelper.UpdatePath(MsiFile, InstallPath.Text);
                MisDatabaseHelper.ChangeLanguage(MsiFile, MsiID);
                var appName = string.Empty;
                if (MsiID == "obdaNo")
                {
                    var setupConfig = SetupConfig.Load(AppContext.BaseDirectory + "\\Setup\\Pack\\SetupConfig.json");
                    appName = setupConfig.CuxSoftWareName;
                    if (!string.IsNullOrWhiteSpace(appName))
                    {
                        MisDatabaseHelper.UpdateProperty(MsiFile, "ProductName", appName);
                        MisDatabaseHelper.UpdateShortcutName(MsiFile, appName);
                    }
                }
                if (MsiID == "eWeb")
                {
                    var setupConfig = SetupConfig.Load(AppContext.BaseDirectory + "\\Setup\\Pack\\SetupConfig.json");
                    appName = setupConfig.CuxServerSoftWareName;
                    if (!string.IsNullOrWhiteSpace(appName))
                    {
                        MisDatabaseHelper.UpdateProperty(MsiFile, "ProductName", appName);
                        MisDatabaseHelper.UpdateShortcutName(MsiFile, appName);
                    }
                    // For "eWeb" the web service is stopped before the new process starts.
                    NssmHelper.StopWebService();
                }
                // The shortcut file name follows the custom product name when one is set,
                // otherwise the package ID, e.g. "obdaNo" becomes "obdaNo.lnk".
                var link = Path.ChangeExtension(string.IsNullOrWhiteSpace(appName) ? MsiID : appName, ".lnk");
                // Committing before the relaunch means the new process finds the package edits
                // already on disk.
                MisDatabaseHelper.CommitMsiDatabase();
                KillProcess(MsiID);
                // The new copy of this executable receives "RunMsi", the package path, this
                // process's ID and the shortcut file name, and then this process exits with code
                // 0.
                ProcessHelper.Start(new ProcessStartInfo(ProcessHelper.GetCurrentProcessFileName())
                {
                    ArgumentList =
                    {
                        "RunMsi",
                        MsiFile,
                        Environment.ProcessId.ToString(),
                        link,
                    }
                });
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                // Any failure shows the message and ends the process with exit code -1.
                MisDatabaseHelper.ShowErrorAndKill(ex.ToString());
            }
        }

        /// <summary>
        /// Passes the package ID to ProcessHelper.KillProcess; a null ID skips the call, and any
        /// exception is swallowed so that the install goes on.
        /// </summary>
        static void KillProcess(string? msiId)
        {
            try
            {
                if (msiId != null)
                {
                    ProcessHelper.KillProcess(msiId, false);
                }
            }
            catch (Exception)
            {

            }
        }

        private void Close_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void MainView_FormClosed(object sender, FormClosedEventArgs e)
        {

        }

        /// <summary>
        /// The designer sets KeyPreview, so F12 reaches the form even when a child control has
        /// focus.
        /// </summary>
        private void MainView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.F12)
            {
                return;
            }
            OpenObdanoSetupConfigView();
        }

        private void OpenObdanoSetupConfigView()
        {
            if (MsiFile == null)
            {
                if (!GetMsiInfo() || MsiFile == null)
                {
                    return;
                }
            }
            // Only the "obdaNo" and "eWeb" packages have this dialog.
            if (MsiID != "obdaNo" && MsiID != "eWeb")
            {
                return;
            }
            var input = Interaction.InputBox(LanguageHelper.GetLang("请输入验证密码"), LanguageHelper.GetLang("验证"));
            string? role;
            // The input must equal one of the four literals, and the role is set to that same
            // literal; any other input, including the empty string InputBox returns on cancel,
            // shows an error.
            switch (input)
            {
                case "PASSWORD_PLACEHOLDER_1":
                    role = "PASSWORD_PLACEHOLDER_1";
                    break;
                case "PASSWORD_PLACEHOLDER_2":
                    role = "PASSWORD_PLACEHOLDER_2";
                    break;
                case "PASSWORD_PLACEHOLDER_3":
                    role = "PASSWORD_PLACEHOLDER_3";
                    break;
                case "PASSWORD_PLACEHOLDER_4":
                    role = "PASSWORD_PLACEHOLDER_4";
                    break;
                default:
                    MessageBoxX.ShowError(LanguageHelper.GetLang("密码错误"));
                    return;
            }
            var form = new ObdanoSetupConfigView { Role = role };
            form.ShowDialog();
            form.Close();
            form.Dispose();
            CollectGC();
        }

        /// <summary>
        /// The second Collect reclaims objects whose finalizers ran during
        /// WaitForPendingFinalizers.
        /// </summary>
        public static void CollectGC()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// The default is the roaming application-data folder, or "Program Files" on the drive
        /// DriverHelper returns; "D:\" gives "D:\Program Files". The text is joined with no
        /// separator, so the returned drive must end in one. Any exception leaves the box as it
        /// was.
        /// </summary>
        private void InitDefaultInstallPath()
        {
            string defaultInstallPath;
            try
            {
                defaultInstallPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                var osNextDriver = DriverHelper.GetOsNextDriver();
                if (!string.IsNullOrEmpty(osNextDriver))
                {
                    defaultInstallPath = $@"{osNextDriver}Program Files";
                }
                Invoke(() =>
                {
                    // Skips the default when the box already holds text, so a folder the user
                    // picked before the task finished is kept.
                    if (string.IsNullOrEmpty(InstallPath.Text))
                    {
                        InstallPath.Text = defaultInstallPath;
                    }
                });
            }
            catch (Exception)
            {

            }
        }

        private void SelectInstallPath_Click(object sender, EventArgs e)
        {
            using FolderBrowserDialog folderBrowserDialog = new();
            // The dialog opens at My Computer while no path is set, and cancelling keeps the
            // current path.
            if (string.IsNullOrEmpty(InstallPath.Text))
            {
                folderBrowserDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
            }
            else
            {
                folderBrowserDialog.InitialDirectory = InstallPath.Text;
            }
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                InstallPath.Text = folderBrowserDialog.SelectedPath;
            }
        }
    }

}
