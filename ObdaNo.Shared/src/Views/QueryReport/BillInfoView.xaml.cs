using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.QueryReport;

/// <summary>
/// BillInfoView.xaml 的交互逻辑
/// </summary>
public partial class BillInfoView : UserControlViewBase
{
    public BillInfoView()
    {
        InitializeComponent();
    }
}
