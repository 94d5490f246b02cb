using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.QueryReport;

/// <summary>
/// CheckInBillInfoView.xaml 的交互逻辑
/// </summary>
public partial class CheckInBillInfoView : UserControlViewBase
{
    public CheckInBillInfoView()
    {
        InitializeComponent();
    }
}
