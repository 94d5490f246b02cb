using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.QueryReport;

/// <summary>
/// PMSOrderView.xaml 的交互逻辑
/// </summary>
public partial class PMSOrderView : UserControlViewBase
{
    public PMSOrderView()
    {
        InitializeComponent();
    }
}
