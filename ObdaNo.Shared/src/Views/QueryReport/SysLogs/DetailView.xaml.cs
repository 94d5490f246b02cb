namespace ObdaNo.Shared.Views.QueryReport.SysLogs;

/// <summary>
/// 系统日志详情窗口
/// </summary>
public partial class DetailView : ViewBase
{
    public DetailView()
    {
        InitializeComponent();
    }
}
