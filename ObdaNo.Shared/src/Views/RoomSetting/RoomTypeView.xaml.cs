/*
 * Code-behind for a UserControlViewBase view; the constructor only loads the paired XAML, and
 * nothing else happens here.
 */
using ObdaNo.Shared.Views.Base;
using Serilog;
using System.Windows;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.RoomSetting
{
    /// <summary>
    /// RoomTypeView.xaml 的交互逻辑
    /// </summary>
    public partial class RoomTypeView : UserControlViewBase
    {
        public RoomTypeView()
        {
            InitializeComponent();
        }
    }
}
