/*
 * Code-behind for CloudBackupView, a UserControlViewBase whose constructor just loads the content
 * declared in its XAML file.
 */
using ObdaNo.Shared.ViewModels.Common;
using ObdaNo.Shared.ViewModels.DataManager;
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.DataManager
{
    /// <summary>
    /// CloudBackupView.xaml 的交互逻辑
    /// </summary>
    public partial class CloudBackupView : UserControlViewBase
    {
        public CloudBackupView()
        {
            InitializeComponent();
        }
    }
}
