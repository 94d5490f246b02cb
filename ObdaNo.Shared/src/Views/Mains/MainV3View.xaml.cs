/*
 * Code-behind whose constructor only loads this view's XAML-defined layout.
 */
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Mains;

public partial class MainV3View
{
    public MainV3View()
    {
        InitializeComponent();
    }
}
