/*
 * Code-behind that loads its XAML layout and sends context-menu openings to the view model's
 * command. It also passes mouse-wheel events from the list up to its parent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Mains.RoomStatus;

public partial class RoomStatusV4View
{
    public RoomStatusV4View()
    {
        InitializeComponent();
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

        // Handling the preview event stops the list from scrolling itself. Raising a new
        // MouseWheel event on the parent lets an outer container scroll instead.
        e.Handled = true;
        var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
            RoutedEvent = MouseWheelEvent,
            Source = sender
        };
        // If the sender has no UIElement parent, the wheel event is dropped.
        if (((Control)sender).Parent as UIElement is { } parent)
        {
            parent.RaiseEvent(eventArg);
        }
    }
}
