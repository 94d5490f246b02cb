/*
 * Room-status board code-behind that forwards context-menu opening to RoomStatusViewModel and
 * passes wheel scrolling from an inner ListView to its parent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Mains.RoomStatus;

public partial class RoomStatusV5View : UserControlViewBase
{
    public RoomStatusV5View()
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

        // Marking the tunnelling event handled keeps the ListView from scrolling itself.
        e.Handled = true;

        var inner = (ListView)sender;
        var outer = inner.Parent as UIElement;

        var inputArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
            RoutedEvent = MouseWheelEvent,
            Source = sender
        };

        // A new bubbling MouseWheel event is raised on the parent so an enclosing container
        // scrolls instead; with no UIElement parent the wheel is swallowed.
        outer?.RaiseEvent(inputArgs);
    }
}
