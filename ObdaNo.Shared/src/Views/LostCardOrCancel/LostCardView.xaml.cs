/*
 * Code-behind derived from UserControlViewBase whose constructor loads its XAML-defined content.
 */
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.LostCardOrCancel;

public partial class LostCardView : UserControlViewBase
{
    public LostCardView()
    {
        InitializeComponent();
    }
}
