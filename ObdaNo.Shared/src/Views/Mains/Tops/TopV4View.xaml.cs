/*
 * Code-behind whose constructor only loads this view's XAML-defined layout.
 */
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Mains.Tops;

public partial class TopV4View
{
    public TopV4View()
    {
        InitializeComponent();
    }
}
