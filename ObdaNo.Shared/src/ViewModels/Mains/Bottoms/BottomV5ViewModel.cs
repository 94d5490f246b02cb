/*
 * Extends the bottom bar view model with a ShowModuleMenusCommand, generated by RelayCommand, that
 * shows a TopV5View. Loaded resolves that view from Ioc.Default before the base loading runs, and
 * Closed drops it. The command therefore has a view to pass only between those two calls. All
 * other bottom bar behaviour comes unchanged from BottomViewModel.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using MaterialDesignThemes.Wpf;
using System.Threading.Tasks;
using WinWpf.Shared.Controls.Dialogs.Enums;
using WinWpf.Shared.ViewModels.Base;
using ObdaNo.Shared.Jobs;
using LockSDK.Service;
using WinWpf.Shared.Services;
using ObdaNo.Shared.Views.Mains.Tops;

namespace ObdaNo.Shared.ViewModels.Mains.Bottoms
{
    public partial class BottomV5ViewModel : BottomViewModel
    {
        /// <summary>
        /// Holds the resolved TopV5View; it is null before Loaded and again after Closed.
        /// </summary>
        TopV5View _topV4View;
        public BottomV5ViewModel(SystemConfigService systemConfigService
            , ClientVar clientVar
            , Mf0SimDllService mf0SimDllService
            , UsbDeviceService usbDeviceService
            , CountNowTimeJob countNowTimeJob
            , CheckRewriterService checkRewriterService
            , ISnackbarMessageQueue snackbarMessageQueue)
            : base(systemConfigService
                  , clientVar
                  , mf0SimDllService
                  , usbDeviceService
                  , countNowTimeJob
                  , checkRewriterService
                  , snackbarMessageQueue)
        {
        }

        public override Task Loaded(object sender, System.EventArgs e)
        {
            // Resolved before base.Loaded so the view exists once loading finishes;
            // GetRequiredService throws if TopV5View is not registered.
            _topV4View = Ioc.Default.GetRequiredService<TopV5View>();
            return base.Loaded(sender, e);
        }
        public override Task Closed(object sender, System.EventArgs e)
        {
            _topV4View = null;
            return base.Closed(sender, e);
        }

        [RelayCommand]
        private async Task ShowModuleMenus()
        {
            // Hands this view model's View and the stored top view to ShowContent; outside the
            // Loaded–Closed window the second argument is null.
            await UserControlViewModelBaseExtend.ShowContent(View, _topV4View);
        }
    }
}
