using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.QueryReport;

/// <summary>
/// MakeMutiDoorCardRecordView.xaml 的交互逻辑
/// </summary>
public partial class MakeMutiDoorCardRecordView : UserControlViewBase
{
    public MakeMutiDoorCardRecordView()
    {
        InitializeComponent();
    }
}
