/*
 * Window view whose code-behind only loads its XAML markup and inherits the ViewBase shortcuts.
 */
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Common;

/// <summary>
/// PackIconView.xaml 的交互逻辑
/// </summary>
public partial class PackIconView : ViewBase
{
    public PackIconView() : base()
    {
        InitializeComponent();
    }
}
