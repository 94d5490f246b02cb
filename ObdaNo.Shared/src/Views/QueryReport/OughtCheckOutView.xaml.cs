using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.QueryReport;

/// <summary>
/// OughtCheckOutView.xaml 的交互逻辑
/// </summary>
public partial class OughtCheckOutView : UserControlViewBase
{
    public OughtCheckOutView()
    {
        InitializeComponent();
    }
}
