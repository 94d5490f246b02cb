/*
 * Code-behind whose only work is loading the XAML markup for this view through
 * InitializeComponent, with nothing else.
 */
using ObdaNo.Shared.ViewModels.MakeSpecialCard;

using System.Windows;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.MakeSpecialCard
{
    /// <summary>
    /// 制备楼层卡
    /// </summary>
    public partial class LayerCardView : ObdaNo.Shared.Views.Base.UserControlViewBase
    {
        public LayerCardView() => InitializeComponent();
    }
}
