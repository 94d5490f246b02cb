using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.QueryReport;

/// <summary>
/// OperatorReportView.xaml 的交互逻辑
/// </summary>
public partial class OperatorReportView : UserControlViewBase
{
    public OperatorReportView()
    {
        InitializeComponent();
    }
}
