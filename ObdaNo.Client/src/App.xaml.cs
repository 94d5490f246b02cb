/*
 * Starts the WPF UI once the host is built. OnStartup settles the UI language, sets up fonts and
 * the render mode, shows the login view picked by LoginViewSelectService, and then closes the
 * loading splash. Every service is resolved through Ioc.Default. InitializeUiCulture never returns
 * after a failure: it either relaunches the app elevated or shows the error, and then ends the
 * process.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.MessageBoxs;
using ObdaNo.Client.Setups;
using ObdaNo.Client.Views;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using System.ComponentModel;
using System.Windows;
using WinWpf.Shared.Services;
using Log = Serilog.Log;

namespace ObdaNo.Client;

public partial class App : System.Windows.Application
{
    public App()
    {
        InitializeComponent();
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        // Runs before any view is created, so the views below are built after the language switch.
        InitializeUiCulture();

        var fontService = Ioc.Default.GetRequiredService<FontService>();
        fontService.InitFont();

        var renderModeService = (RenderModeService<UserConfig>)Ioc.Default.GetRequiredService<RenderModeService>();
        renderModeService.InitRender();

        var viewSelect = (Window)Ioc.Default.GetRequiredService<LoginViewSelectService>().GetView();
        viewSelect.Show();// Open View
        // The splash opened in Program.RunAsUi is closed only after the login window is showing.
        LoadingView.CloseView();
    }

    #region Culture

    /// <summary>
    /// 初始化语言环境
    /// </summary>
    public static void InitializeUiCulture()
    {
        try
        {
            var userConfigService = Ioc.Default.GetRequiredService<UserConfigService>();
            var userConfig = userConfigService.GetConfig();
            // A load error travels on the result instead of being thrown, so it is rethrown here
            // to reach the handlers below.
            if (userConfig.Exception != null)
            {
                throw userConfig.Exception;
            }

            // A language code in SetupConfig is applied only once: it is moved into the user
            // config and then cleared from SetupConfig.
            if (SetupConfig.Instance.LanguageCode != null)
            {
                userConfig.LanguageCode = SetupConfig.Instance.LanguageCode;
                SetupConfig.Instance.LanguageCode = null;
                SetupConfig.Instance.Save();
            }

            // With no saved language, the culture GetMatchUICulture picks from the system cultures
            // is used, or else the first system culture. Its Name, for example "en-US", is stored.
            if (string.IsNullOrEmpty(userConfig.LanguageCode))
            {
                var system = LanguageHelper.GetCultures();
                var match = LanguageHelper.GetMatchUICulture(system) ?? system.First();
                userConfig.LanguageCode = match.Name;
            }
            userConfigService.SaveConfigAndGrantPermission(userConfig);

            CultureInfoHelper.ChangeCulture(userConfig.LanguageCode);// Change Language
        }
        catch (UnauthorizedAccessException error)
        {
            try
            {
                // Without admin rights, SingleAppHelper is disposed, the app is relaunched
                // elevated and this copy exits. A Win32Exception from that attempt exits without a
                // message.
                if (!WindowsHelper.IsAdministrator())
                {
                    SingleAppHelper.Dispose();
                    WindowsHelper.RunAsAdmin();
                    ExitApp();
                }
                else
                {
                    ShowErrorAndExitApp(error);
                }
            }
            catch (Win32Exception)
            {
                ExitApp();
            }
            catch (Exception ex)
            {
                ShowErrorAndExitApp(ex);
            }
        }
        catch (Exception ex)
        {
            ShowErrorAndExitApp(ex);
        }
    }

    public static void ShowErrorAndExitApp(Exception ex)
    {
        Log.Error(ex.ToString());
        MessageBoxNativeX.ShowError(ex.Message);
        ExitApp();
    }

    public static void ExitApp()
    {
        Environment.Exit(-1);
    }

    #endregion
}
