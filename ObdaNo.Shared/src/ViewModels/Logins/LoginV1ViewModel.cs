/*
 * LoginV1ViewModel is a login view model that adds no behaviour to LoginViewModel. Its constructor
 * forwards all twelve dependencies to the base class in the same order. The Loaded and Closed
 * overrides just return the base tasks.
 */
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.SignalRs;
using LockSDK.Service;
using WinWpf.Shared.Services;

namespace ObdaNo.Shared.ViewModels.Logins
{
    public class LoginV1ViewModel : LoginViewModel
    {
        /// <summary>
        /// The HubClient argument arrives under the name gitHubClient and is passed on unchanged.
        /// </summary>
        public LoginV1ViewModel(UserConfigService userConfigService
            , SystemConfigService systemConfigService
            , ReaderService readerService
            , ObdanoCloudServices obdanoCloudServices
            , CheckRewriterService checkRewriterService
            , MonitorService monitorService
            , OnlineRegisterService onlineRegisterService
            , System.Net.Http.HttpClient httpClient
            , ClientVar clientVar
            , HubClient gitHubClient
            , UsbDeviceService usbDeviceService
            , AutoUpdatorService autoUpdatorService)
            : base(userConfigService
                  , systemConfigService
                  , readerService
                  , obdanoCloudServices
                  , checkRewriterService
                  , monitorService
                  , onlineRegisterService
                  , httpClient, clientVar
                  , gitHubClient
                  , usbDeviceService
                  , autoUpdatorService)
        {
        }

        /// <summary>
        /// Returning the base task without awaiting it leaves completion and exceptions exactly as
        /// the base produces them; version-specific load logic can go here.
        /// </summary>
        public override System.Threading.Tasks.Task Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            return base.Loaded(sender, e);
        }

        /// <summary>
        /// Same pass-through as Loaded.
        /// </summary>
        public override System.Threading.Tasks.Task Closed(object sender, System.EventArgs e)
        {
            return base.Closed(sender, e);
        }
    }
}
