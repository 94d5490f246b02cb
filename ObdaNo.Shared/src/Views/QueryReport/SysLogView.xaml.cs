using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.QueryReport;

/// <summary>
/// SysLogView.xaml 的交互逻辑
/// </summary>
public partial class SysLogView : UserControlViewBase
{
    public SysLogView()
    {
        InitializeComponent();
    }
}
