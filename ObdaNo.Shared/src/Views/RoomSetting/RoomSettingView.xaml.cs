/*
 * Widens the window once so the room info tab's button strip fits without horizontal scrolling.
 * Once content renders, each change of the view model's selected tab queues AdjustWindowWidth.
 * That method checks the tab and then queues a Loaded-priority step, which measures the overflow
 * of the named ScrollViewer, grows the window, flags it and recenters it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ObdaNo.Shared.ViewModels.RoomSetting;
using ObdaNo.Shared.ViewModels.SysManagement.CustomerTypes;
using ObdaNo.Shared.Views.Base;
using LockSDK;
using MaterialDesignThemes.Wpf.Helpers;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WinWpf.Shared.ViewModels.Base;
using static MaterialDesignThemes.Wpf.Theme;

namespace ObdaNo.Shared.Views.RoomSetting
{
    /// <summary>
    /// RoomSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class RoomSettingView : ViewBase
    {
        public RoomSettingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The DataContext is checked only once, here; a view model assigned after rendering gets
        /// no handler, and no adjustment ever runs.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            if (this.DataContext is RoomSettingViewModel vm)
            {
                vm.PropertyChanged += (_, args) =>
                {
                    if (args.PropertyName == nameof(RoomSettingViewModel.SelectedTabItem))
                    {
                        // 推迟调整，确保控件布局完成后再调整
                        this.Dispatcher.BeginInvoke(new Action(AdjustWindowWidth));
                    }
                };
            }
        }

        // 调整窗口宽度以显示完整的按钮
        private void AdjustWindowWidth()
        {
            // Tag doubles as a one-shot flag, set at the end of the deferred step, so the widening
            // happens at most once per window.
            if (this.Tag is string tag && tag == "Adjusted")
            {
                // 避免重复调整
                return;
            }

            if (this.DataContext is not RoomSettingViewModel vm)
            {
                return;
            }

            var selectedTabItem = vm.SelectedTabItem;
            if (selectedTabItem is not TabItem selectedTab)
            {
                return;
            }

            // The tab is matched by its element name, which must equal the RoomInfoView field
            // name; any other tab leaves the width untouched.
            if (selectedTab.Name != nameof(this.RoomInfoView))
            {
                return;
            }

            // A second deferral at Loaded priority lets the newly selected tab's content finish
            // layout, so ScrollableWidth reflects its real size.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (selectedTab.Content is not FrameworkElement tabContent)
                {
                    return;
                }
                var scrollViewer = tabContent.FindVisualChild<ScrollViewer>()?.FirstOrDefault(sv => sv.Name == "RoomInfoViewButtonContainer");
                if (scrollViewer is null)
                {
                    return;
                }
                // 获取当前 ScrollViewer 的 ScrollableWidth
                double scrollableWidth = scrollViewer.ScrollableWidth;
                // ScrollableWidth is the overflow beyond the viewport: 85 of overflow on a 900
                // wide window gives 900 + 85 + 20 = 1005. The flag is still set, and the window
                // still recentered, when nothing overflows.
                if (scrollableWidth > 0)
                {
                    // 根据 ScrollableWidth 调整窗口宽度
                    this.Width = this.Width + scrollableWidth + 20;
                }

                // 标记为已经调整过，避免重复调整
                this.Tag = "Adjusted";

                //居中窗口
                this.CenterWindow();
            }), DispatcherPriority.Loaded);

        }
    }
}
