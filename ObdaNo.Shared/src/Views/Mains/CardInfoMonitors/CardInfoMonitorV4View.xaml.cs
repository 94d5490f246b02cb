/*
 * Code-behind for a card-info monitor view; its constructor loads the XAML-defined content.
 */
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Mains.CardInfoMonitors;

public partial class CardInfoMonitorV4View : UserControlViewBase
{
    public CardInfoMonitorV4View()
    {
        InitializeComponent();
    }
}
