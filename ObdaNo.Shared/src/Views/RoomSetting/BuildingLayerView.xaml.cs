/*
 * Code-behind for a UserControlViewBase view; all it does is call InitializeComponent to load the
 * paired XAML markup.
 */
using ObdaNo.Shared.Views.Base;
using Serilog;
using System.Windows;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.RoomSetting
{
    /// <summary>
    /// BuildingLayerView.xaml 的交互逻辑
    /// </summary>
    public partial class BuildingLayerView : UserControlViewBase
    {
        public BuildingLayerView()
        {
            InitializeComponent();
        }
    }
}
