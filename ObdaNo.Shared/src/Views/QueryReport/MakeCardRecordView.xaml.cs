using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.QueryReport;

/// <summary>
/// MakeCardRecordView.xaml 的交互逻辑
/// </summary>
public partial class MakeCardRecordView : UserControlViewBase
{
    public MakeCardRecordView()
    {
        InitializeComponent();
    }
}
