/*
 * Code-behind for a user control whose constructor does nothing beyond loading its XAML content
 * via InitializeComponent.
 */
using ObdaNo.Shared.ViewModels.MakeSpecialCard;

using System.Windows;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.MakeSpecialCard
{
    public partial class BackupCardView : ObdaNo.Shared.Views.Base.UserControlViewBase
    {
        public BackupCardView() => InitializeComponent();
    }
}
