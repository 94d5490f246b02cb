using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Mains.ExpressCheckIns;

public partial class ExpressCheckInView : UserControlViewBase
{
    /// <summary>
    /// Layout and bindings are defined in the XAML; no code-behind logic.
    /// </summary>
    public ExpressCheckInView()
    {
        InitializeComponent();
    }
}
