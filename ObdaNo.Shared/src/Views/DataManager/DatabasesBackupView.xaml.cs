/*
 * Code-behind for DatabasesBackupView that only loads its XAML markup.
 */
using System.Windows.Controls;
using ObdaNo.Shared.ViewModels.DataManager;
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.DataManager
{
    /// <summary>
    /// DatabasesBackupView.xaml 的交互逻辑
    /// </summary>
    public partial class DatabasesBackupView : UserControlViewBase
    {
        /// <summary>
        /// UserControlViewBase's parameterless constructor completes before the markup is loaded.
        /// </summary>
        public DatabasesBackupView() : base()
        {
            InitializeComponent();
        }
    }
}
