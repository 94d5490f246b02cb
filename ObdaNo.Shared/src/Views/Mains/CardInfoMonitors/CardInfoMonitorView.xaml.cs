/*
 * Code-behind derived from UserControlViewBase whose constructor loads its XAML-defined content.
 */
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Mains.CardInfoMonitors;

public partial class CardInfoMonitorView : UserControlViewBase
{
    public CardInfoMonitorView()
    {
        InitializeComponent();
    }
}
