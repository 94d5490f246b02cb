using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.QueryReport;

/// <summary>
/// OpenLockRecordView.xaml 的交互逻辑
/// </summary>
public partial class OpenLockRecordView : UserControlViewBase
{
    public OpenLockRecordView()
    {
        InitializeComponent();
    }
}
