/*
 * Code-behind derived from ViewBase whose constructor loads its XAML-defined content.
 */
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.LostCardOrCancel;

public partial class LostCardOrCancelView : ViewBase
{
    public LostCardOrCancelView()
    {
        InitializeComponent();
    }
}
