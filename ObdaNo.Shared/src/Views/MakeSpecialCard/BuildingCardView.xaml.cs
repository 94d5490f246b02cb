/*
 * Code-behind for a user control that only loads its XAML markup; no other logic is defined here.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.MakeSpecialCard
{
    /// <summary>
    /// 制备楼宇卡
    /// </summary>
    public partial class BuildingCardView : ObdaNo.Shared.Views.Base.UserControlViewBase
    {
        public BuildingCardView() => InitializeComponent();
    }
}
