/*
 * Code-behind for a user control that only loads its XAML-defined layout and bindings through
 * InitializeComponent.
 */
using ObdaNo.Shared.ViewModels.MakeSpecialCard;

using System.Windows;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.MakeSpecialCard
{
    public partial class CancelAreaView : ObdaNo.Shared.Views.Base.UserControlViewBase
    {
        public CancelAreaView() => InitializeComponent();
    }
}
