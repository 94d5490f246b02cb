/*
 * Drives the special-card page, which has a door-card tab strip and a function-card tab strip.
 * When the view loads, Loaded reads the system configuration and sets the visibility of several
 * card tabs, which the view binds to. It then scrolls either strip to the bottom if the remembered
 * tab index points at one of its later tabs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using MaterialDesignThemes.Wpf.Helpers;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ObdaNo.Shared.ViewModels.MakeSpecialCard
{
    public partial class MakeSpecialCardViewModel : ViewModelBase
    {
        /// <summary>
        /// 开门卡页签 (顺序同 OpenDoorCard 的页签)
        /// </summary>
        public enum Section1
        {
            /// <summary>
            /// The values follow tab order, indices 0 to 6. Reordering them would change which tabs
            /// pass the SelectedIndex1 &gt;= 4 check in Loaded.
            /// </summary>
            MasterCard,
            EmergencyCard,
            BuildingCard,
            LayerCard,
            MutiDoorCard,
            BackupCard,
            ElevatorCard
        }

        /// <summary>
        /// 功能卡页签 (顺序同 FunctionCard 的页签)
        /// </summary>
        public enum Section2
        {
            /// <summary>
            /// The values follow tab order, indices 0 to 7, and Loaded's SelectedIndex2 &gt;= 4
            /// check relies on this order.
            /// </summary>
            DataCard,
            AdjustTimeCard,
            ClearRoomSet,
            CheckOutCard,
            LockSetting,
            AreaSet,
            CancelArea,
            Network
        }

        #region ----- Private Definition ------
        /// <summary>
        /// Set once by the constructor and read on every load.
        /// </summary>
        private SystemConfigService _systemConfigService;
        #endregion

        #region ----- Property Definition ------
        [ObservableProperty]
        private int _selectedIndex0;
        /// <summary>
        /// 所选开门卡索引
        /// </summary>
        [ObservableProperty]
        private int _selectedIndex1;
        /// <summary>
        /// 所选功能卡索引
        /// </summary>
        [ObservableProperty]
        private int _selectedIndex2;
        /// <summary>
        /// 备用卡可见性
        /// </summary>
        [ObservableProperty]
        private Visibility _backupCardVisibility;
        /// <summary>
        /// 急救卡可见性
        /// </summary>
        [ObservableProperty]
        private Visibility _emergencyCardVisibility;
        /// <summary>
        /// 多门卡可见性
        /// </summary>
        [ObservableProperty]
        private Visibility _mutiDoorCardVisibility;
        /// <summary>
        /// 联网锁卡可见性
        /// </summary>
        [ObservableProperty]
        private Visibility _netLockCardVisibility;
        #endregion

        #region ----- Constructor Definition ------
        public MakeSpecialCardViewModel(SystemConfigService systemConfigService)
        {
            _systemConfigService = systemConfigService;
        }
        #endregion

        #region ----- Public Methods ------
        /// <summary>
        /// The configuration is awaited before any visibility is set, so the bound tabs update only
        /// after the config arrives.
        /// </summary>
        public override async Task Loaded(object sender, RoutedEventArgs e)
        {
            SystemConfig config = await _systemConfigService.GetConfigAsync();

            //设置备用卡可见性
            BackupCardVisibility = config.EnableBakGuestCard.GetValueOrDefault() ? Visibility.Visible : Visibility.Collapsed;

            BackupCardVisibility = Visibility.Collapsed;


            //设置急救卡可见性
            EmergencyCardVisibility = config.EnableNecCard.GetValueOrDefault() ? Visibility.Visible : Visibility.Collapsed;
            //设置多门卡可见性
            MutiDoorCardVisibility = config.System_CanMakeMutiDoorCard.GetValueOrDefault() ? Visibility.Visible : Visibility.Collapsed;
            //设置联网锁卡可见性
            NetLockCardVisibility = config.System_EnableNetLock.GetValueOrDefault() ? Visibility.Visible : Visibility.Collapsed;


            //切换到开门卡，自动滚动到底部
            if (SelectedIndex1 >= 4)
            {
                // Index 4 and up means MutiDoorCard, BackupCard or ElevatorCard. For example, a
                // remembered index of 6 (ElevatorCard) scrolls this strip down.
                ScrollViewer sv = View.AS<Views.MakeSpecialCard.MakeSpecialCardView>().OpenDoorCard.FindVisualChild<ScrollViewer>().Where(s => s.Name == "TabScrollViewer").FirstOrDefault();
                // FirstOrDefault gives null when no ScrollViewer named TabScrollViewer exists, and
                // the null-conditional call then skips scrolling.
                sv?.ScrollToBottom();
            }
            //切换到功能卡，自动滚动到底部
            if (SelectedIndex2 >= 4)
            {
                // Here index 4 and up means LockSetting, AreaSet, CancelArea or Network.
                ScrollViewer sv = View.AS<Views.MakeSpecialCard.MakeSpecialCardView>().FunctionCard.FindVisualChild<ScrollViewer>().Where(s => s.Name == "TabScrollViewer").FirstOrDefault();
                sv?.ScrollToBottom();
            }
        }
        #endregion

    }
}
