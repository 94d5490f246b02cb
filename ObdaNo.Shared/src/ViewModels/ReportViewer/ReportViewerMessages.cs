using Microsoft.Reporting.WinForms;

namespace ObdaNo.Shared.ViewModels.ReportViewer;

/// <summary>
/// 报表查看器的界面文字
/// </summary>
public class ReportViewerMessages : IReportViewerMessages, ISingleton
{
}
