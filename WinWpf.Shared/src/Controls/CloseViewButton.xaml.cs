/*
 * Code-behind that only loads the control's markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace WinWpf.Shared.Controls;

public partial class CloseViewButton : UserControl
{
    public CloseViewButton()
    {
        InitializeComponent();
    }
}
