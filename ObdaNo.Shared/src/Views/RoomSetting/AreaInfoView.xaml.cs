/*
 * Code-behind for a UserControlViewBase view; its constructor only builds the element tree from
 * the paired XAML.
 */
using ObdaNo.Shared.Views.Base;
using Serilog;
using System.Windows;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.RoomSetting
{
    /// <summary>
    /// AreaInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class AreaInfoView : UserControlViewBase
    {
        public AreaInfoView()
        {
            InitializeComponent();
        }
    }
}
