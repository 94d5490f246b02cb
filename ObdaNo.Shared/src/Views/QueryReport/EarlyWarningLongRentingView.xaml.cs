using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.QueryReport;

/// <summary>
/// EarlyWarningLongRentingView.xaml 的交互逻辑
/// </summary>
public partial class EarlyWarningLongRentingView : UserControlViewBase
{
    public EarlyWarningLongRentingView()
    {
        InitializeComponent();
    }
}
