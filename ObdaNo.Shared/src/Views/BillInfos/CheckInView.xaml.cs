/*
 * Window view that only loads its markup and keeps the inherited ViewBase shortcuts.
 */
using ObdaNo.Shared.Views.Base;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.BillInfos;

/// <summary>
/// CheckInView.xaml 的交互逻辑
/// </summary>
public partial class CheckInView : ViewBase
{
    public CheckInView() : base()
    {
        InitializeComponent();
    }
}
