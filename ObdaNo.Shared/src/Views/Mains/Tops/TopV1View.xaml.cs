/*
 * Code-behind deriving from UserControlViewBase; its constructor only loads the XAML-defined
 * layout.
 */
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Mains.Tops;

/// <summary>
/// TopV1View.xaml 的交互逻辑
/// </summary>
public partial class TopV1View : UserControlViewBase
{
    public TopV1View()
    {
        InitializeComponent();
    }
}
