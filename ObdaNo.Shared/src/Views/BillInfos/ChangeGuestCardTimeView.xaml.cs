/*
 * Window view whose code-behind only calls InitializeComponent and relies on ViewBase for the
 * Shift+F12 and F2 shortcuts.
 */
using ObdaNo.Shared.Views.Base;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.BillInfos;

/// <summary>
/// ChangeGuestCardTimeView.xaml 的交互逻辑
/// </summary>
public partial class ChangeGuestCardTimeView : ViewBase
{
    public ChangeGuestCardTimeView() : base()
    {
        InitializeComponent();
    }
}
