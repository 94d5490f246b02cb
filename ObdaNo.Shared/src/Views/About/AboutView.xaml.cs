/*
 * Window view whose code-behind only loads its XAML markup.
 */
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.About;

/// <summary>
/// AboutView.xaml 的交互逻辑
/// </summary>
public partial class AboutView : ViewBase
{
    public AboutView() : base()
    {
        InitializeComponent();
    }
}
