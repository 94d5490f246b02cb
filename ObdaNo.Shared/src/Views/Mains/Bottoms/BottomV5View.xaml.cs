/*
 * Code-behind derived from UserControlViewBase whose constructor loads its XAML-defined content.
 */
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Mains.Bottoms;

public partial class BottomV5View : UserControlViewBase
{
    public BottomV5View()
    {
        InitializeComponent();
    }
}
