/*
 * Code-behind for a UserControlViewBase view; the constructor only loads the paired XAML through
 * InitializeComponent, with no further logic.
 */
using ObdaNo.Shared.Views.Base;
using Serilog;
using System.Windows;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.RoomSetting
{
    /// <summary>
    /// BuildingView.xaml 的交互逻辑
    /// </summary>
    public partial class BuildingView : UserControlViewBase
    {
        public BuildingView()
        {
            InitializeComponent();
        }
    }
}
