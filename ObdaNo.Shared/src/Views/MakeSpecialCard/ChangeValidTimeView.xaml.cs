/*
 * Code-behind that only loads its XAML, and derives from ViewBase rather than UserControlViewBase
 * like its sibling views.
 */
using ObdaNo.Shared.ViewModels.MakeSpecialCard;

using System.Windows;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.MakeSpecialCard
{
    public partial class ChangeValidTimeView : ObdaNo.Shared.Views.Base.ViewBase
    {
        public ChangeValidTimeView() => InitializeComponent();
    }
}
