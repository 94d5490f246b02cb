/*
 * Switches a top bar between a room-status view and a home page view by setting two Visibility
 * properties to opposite values. It also opens room-setting and check-in record windows as modal
 * dialogs owned by the parent window. Its lifecycle overrides only await the base implementations.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Jobs;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.Views.CheckIn;
using ObdaNo.Shared.Views.RoomSetting;
using Furion.Schedule;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;

namespace ObdaNo.Shared.ViewModels.Mains.Tops
{
    public partial class TopV1ViewModel : TopViewModel
    {
        /// <summary>
        /// The generated property raises change notifications, and with no initializer the field
        /// starts as Visible, the enum's default value.
        /// </summary>
        [ObservableProperty]
        private Visibility roomStatusViewVisibility;

        /// <summary>
        /// With this initializer the room status view is shown and the home page hidden at start.
        /// </summary>
        [ObservableProperty]
        private Visibility homePageViewVisibility = Visibility.Collapsed;

        public TopV1ViewModel(HttpClient httpClient, UserConfigService userConfigService, ISchedulerFactory schedulerFactory, AutoUpdatorService autoUpdatorService, CheckUpdateJob checkUpdateJob, SysPowerServices sysPowerServices, ClientVar clientVar) : base(httpClient, userConfigService, schedulerFactory, autoUpdatorService, checkUpdateJob, sysPowerServices, clientVar)
        {
        }

        /// <summary>
        /// 房态展示
        /// </summary>
        [RelayCommand]
        private void GotoRoomStatus()
        {
            // The two properties are always set as a pair, so only one of the two views is
            // visible.
            RoomStatusViewVisibility = Visibility.Visible;
            HomePageViewVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 主页展示
        /// </summary>
        [RelayCommand]
        private void GotoHome()
        {
            RoomStatusViewVisibility = Visibility.Collapsed;
            HomePageViewVisibility = Visibility.Visible;
        }

        /// <summary>
        /// 房间设置
        /// </summary>
        [RelayCommand]
        private void RoomSetting()
        {
            var view = Ioc.Default.GetRequiredService<RoomSettingView>();
            // ShowDialog blocks until the dialog closes, and the cast throws if ParentView is not
            // a Window.
            view.ShowDialog((Window)View.ParentView);
        }

        /// <summary>
        /// 查看入住记录
        /// </summary>
        [RelayCommand]
        private void CheckInRecord()
        {
            var view = Ioc.Default.GetRequiredService<CheckInRecordView>();
            view.ShowDialog((Window)View.ParentView);
        }

        public override async Task Loaded(object sender, EventArgs e)
        {
            // Only defers to the base handler.
            await base.Loaded(sender, e);
        }

        public override async Task Closed(object sender, EventArgs e)
        {
            await base.Closed(sender, e);
        }
    }
}
