/*
 * Code-behind deriving from UserControlViewBase; its constructor only loads the XAML-defined
 * layout.
 */
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Mains;

/// <summary>
/// LockScreenView.xaml 的交互逻辑
/// </summary>
public partial class LockScreenView : UserControlViewBase
{
    public LockScreenView()
    {
        InitializeComponent();
    }
}
