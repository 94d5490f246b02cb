namespace ObdaNo.Shared.Views.QueryReport;

/// <summary>
/// 查询报表窗口
/// </summary>
public partial class QueryReportView : ViewBase
{
    public QueryReportView()
    {
        InitializeComponent();
    }
}
