/*
 * Code-behind for DataClearView that loads its XAML markup and holds no logic of its own.
 */
using System.Windows.Controls;
using ObdaNo.Shared.ViewModels.DataManager;
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.DataManager
{
    /// <summary>
    /// DataClearView.xaml 的交互逻辑
    /// </summary>
    public partial class DataClearView : UserControlViewBase
    {
        /// <summary>
        /// base() runs UserControlViewBase's parameterless constructor before the markup is loaded.
        /// </summary>
        public DataClearView() : base()
        {
            InitializeComponent();
        }
    }
}
