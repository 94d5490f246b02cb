/*
 * Window view whose code-behind only loads its markup and inherits the ViewBase keyboard
 * shortcuts.
 */
using ObdaNo.Shared.Views.Base;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.BillInfos;

/// <summary>
/// CheckInInfoView.xaml 的交互逻辑
/// </summary>
public partial class CheckInInfoView : ViewBase
{
    public CheckInInfoView() : base()
    {
        InitializeComponent();
    }
}
