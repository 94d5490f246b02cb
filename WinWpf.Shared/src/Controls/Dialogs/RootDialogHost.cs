/*
 * Embedded Material Design dialog host that, once loaded, registers itself on its ViewBase window
 * and switches its dialog background between white and transparent. Registration waits for Loaded
 * because the containing window is found only after the control joins a window.
 */
using System.Windows;
using System.Windows.Media;
using MaterialDesignThemes.Wpf;
using WinWpf.Shared.Views.Base;

namespace WinWpf.Shared.Controls.Dialogs;

public class RootDialogHost : DialogHost
{
    public RootDialogHost()
    {
        // FindResource throws if this style key is not found in reachable resources.
        Style = (FindResource("MaterialDesignEmbeddedDialogHost") as Style)!;
        OverlayBackground = Brushes.Transparent;
        DialogBackground = Brushes.White;
        Name = "RootDialogHost";
        Loaded += RootDialogHost_Loaded;
    }

    private void RootDialogHost_Loaded(object sender, RoutedEventArgs e)
    {
        // Outside a ViewBase window, nothing is registered.
        if (Window.GetWindow(this) as ViewBase is { } viewBase)
        {
            viewBase.RootDialogHost = this;
        }
    }

    public bool IsTransparent()
    {
        // Compares by reference, so a distinct but equal transparent brush reports false.
        return DialogBackground == Brushes.Transparent;
    }

    public void SetTransparent()
    {
        DialogBackground = Brushes.Transparent;
    }

    public bool IsWhite()
    {
        return DialogBackground == Brushes.White;
    }

    public void SetWhite()
    {
        DialogBackground = Brushes.White;
    }
}
