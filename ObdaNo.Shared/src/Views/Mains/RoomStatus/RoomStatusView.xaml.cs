/*
 * Room-status board code-behind with a ShowHintInfo property that shows or collapses the bottom
 * border, a context-menu hand-off to RoomStatusViewModel, and wheel forwarding from an inner
 * ListView to its parent element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Mains.RoomStatus;

public partial class RoomStatusView : UserControlViewBase
{
    /// <summary>
    /// Defaults to false; ShowHintInfoChanged runs only when the value changes, so until it is
    /// first set to true the border keeps the visibility given in XAML.
    /// </summary>
    public static readonly DependencyProperty ShowHintInfoProperty = DependencyProperty.Register(
        "ShowHintInfo", typeof(bool), typeof(RoomStatusView), new PropertyMetadata(false, ShowHintInfoChanged));

    public RoomStatusView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// True makes RoomStatusViewBottomBorder visible; false collapses it so it takes no layout
    /// space.
    /// </summary>
    private static void ShowHintInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not RoomStatusView view)
        {
            return;
        }

        if ((bool)e.NewValue)
        {
            view.RoomStatusViewBottomBorder.Visibility = Visibility.Visible;
        }
        else
        {
            view.RoomStatusViewBottomBorder.Visibility = Visibility.Collapsed;
        }
    }

    public bool ShowHintInfo
    {
        get => (bool)GetValue(ShowHintInfoProperty);
        set => SetValue(ShowHintInfoProperty, value);
    }

    /// <summary>
    /// Hands the opening menu to the view model, which cancels it off a room or sets its items.
    /// </summary>
    private void RoomStatus_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
        ((ViewModels.Mains.RoomStatus.RoomStatusViewModel)DataContext).RoomStatus_OnContextMenuOpeningCommand.Execute(e);
    }

    private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (e.Handled)
        {
            return;
        }

        // Marking the tunnelling event handled stops the ListView from scrolling on its own.
        e.Handled = true;

        var inner = (ListView)sender;
        var outer = inner.Parent as UIElement;

        var inputArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
            RoutedEvent = MouseWheelEvent,
            Source = sender
        };

        // The copied delta goes to the parent as a bubbling MouseWheel event so an outer container
        // scrolls; if the parent is not a UIElement, nothing is raised and the wheel is lost.
        outer?.RaiseEvent(inputArgs);
    }
}
