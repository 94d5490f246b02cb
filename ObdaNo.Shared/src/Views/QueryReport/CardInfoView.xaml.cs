using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.QueryReport;

/// <summary>
/// CardInfoView.xaml 的交互逻辑
/// </summary>
public partial class CardInfoView : UserControlViewBase
{
    public CardInfoView()
    {
        InitializeComponent();
    }
}
