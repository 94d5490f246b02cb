/*
 * Tracks the tab index selected in a two-tab view, with Lost and CancelLost tabs, and hands the
 * Loaded event to the base view model unchanged.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ObdaNo.Shared.ViewModels.Base;
using System.Threading.Tasks;
using System.Windows;


namespace ObdaNo.Shared.ViewModels.LostCardOrCancel
{
    public partial class LostCardOrCancelViewModel:ViewModelBase
    {
        /// <summary>
        /// 页签(顺序与 LostCardOrCancelView 的页签一致)
        /// </summary>
        public enum Section
        {
            Lost,
            CancelLost
        }

        /// <summary>
        /// The toolkit's source generator turns this field into a public SelectedIndex property
        /// that raises change notifications for data binding.
        /// </summary>
        [ObservableProperty]
        private int selectedIndex;
        public LostCardOrCancelViewModel()
        {
        }
 
        public override Task Loaded(object sender, RoutedEventArgs e)
        {
            return base.Loaded(sender, e);
        }
    }
}
