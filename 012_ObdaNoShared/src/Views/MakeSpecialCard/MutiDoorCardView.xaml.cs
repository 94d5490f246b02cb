using ObdaNo.Shared.ViewModels.MakeSpecialCard;

using System.Windows;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.MakeSpecialCard
{
    public partial class MutiDoorCardView : ObdaNo.Shared.Views.Base.UserControlViewBase
    {
        /// <summary>
        /// Multi-door card page, a tab in the door-card group; F9 comes through its KeyBindings.
        /// </summary>
        public MutiDoorCardView() => InitializeComponent();
    }
}
