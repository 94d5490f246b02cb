using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Mains.Logos;

public partial class LogoView : UserControlViewBase
{
    /// <summary>
    /// Layout lives in the XAML; this only builds the component tree.
    /// </summary>
    public LogoView()
    {
        InitializeComponent();
    }
}
