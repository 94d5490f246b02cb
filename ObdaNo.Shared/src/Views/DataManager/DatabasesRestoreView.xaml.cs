/*
 * Code-behind for DatabasesRestoreView that only loads its XAML markup.
 */
using System.Windows.Controls;
using ObdaNo.Shared.ViewModels.DataManager;
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.DataManager
{
    /// <summary>
    /// DatabasesRestoreView.xaml 的交互逻辑
    /// </summary>
    public partial class DatabasesRestoreView : UserControlViewBase
    {
        /// <summary>
        /// base() finishes UserControlViewBase construction before InitializeComponent builds the
        /// element tree from the markup.
        /// </summary>
        public DatabasesRestoreView() : base()
        {
            InitializeComponent();
        }
    }
}
