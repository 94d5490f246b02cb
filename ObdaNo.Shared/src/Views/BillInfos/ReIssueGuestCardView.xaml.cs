/*
 * Window view that only loads its markup and keeps the inherited ViewBase shortcuts.
 */
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.BillInfos;

/// <summary>
/// ReIssueGuestCardView.xaml 的交互逻辑
/// </summary>
public partial class ReIssueGuestCardView : ViewBase
{
    public ReIssueGuestCardView() : base()
    {
        InitializeComponent();
    }
}
