/*
 * Window view that only loads its markup and keeps the inherited ViewBase shortcuts.
 */
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Common;

/// <summary>
/// SetupRegisterModeView.xaml 的交互逻辑
/// </summary>
public partial class SetupRegisterModeView : ViewBase
{
    public SetupRegisterModeView() : base()
    {
        InitializeComponent();
    }
}
