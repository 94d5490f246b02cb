using ObdaNo.Shared.ViewModels.ReportViewer;

namespace ObdaNo.Shared.Views.ReportViewer;

/// <summary>
/// 打印预览窗口
/// </summary>
public partial class WpfReportViewerView : ViewBase
{
    public WpfReportViewerView()
    {
        InitializeComponent();
        // 视图模型在 Loaded 之前(调用方 InitReport 时)就要用到报表控件
        ViewModel.AS<WpfReportViewerViewModel>().ReportViewer = ReportViewer;
    }
}
