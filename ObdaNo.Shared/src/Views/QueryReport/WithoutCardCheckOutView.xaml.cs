using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.QueryReport;

/// <summary>
/// WithoutCardCheckOutView.xaml 的交互逻辑
/// </summary>
public partial class WithoutCardCheckOutView : UserControlViewBase
{
    public WithoutCardCheckOutView()
    {
        InitializeComponent();
    }
}
