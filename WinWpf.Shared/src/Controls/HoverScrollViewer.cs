/*
 * A scroll viewer that shows its scroll bars only while the mouse is over it, and only on an axis
 * that has content to scroll. Entering sets a bar to Visible when ScrollableHeight or
 * ScrollableWidth is above zero, and leaving hides both. A horizontal bar set to Disabled is left
 * untouched, so it stays off. ScrollContentChange works as a one-shot trigger: setting it to true
 * re-applies the rule for the current hover state, for example after the content size changes, and
 * the callback then resets it to false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WinWpf.Shared.Controls;

/// <summary>
/// Hover时显示滚动条
/// </summary>
public class HoverScrollViewer :
    ScrollViewer
{
    /// <summary>
    /// Defaults to false. The callback acts only when the value becomes true.
    /// </summary>
    public static readonly DependencyProperty ScrollContentChangeProperty =
            DependencyProperty.Register(nameof(ScrollContentChange), typeof(bool),
                typeof(HoverScrollViewer), new PropertyMetadata(false, ScrollContentChangeCallback));

    protected override void OnMouseEnter(MouseEventArgs e)
    {
        base.OnMouseEnter(e);

        // ScrollableHeight is the content height minus the viewport height. Content of 500 in a
        // 300 viewport gives 200 and shows the bar, while content that fits gives 0 and keeps it
        // hidden.
        VerticalScrollBarVisibility = ScrollableHeight > 0 ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden;
        if (HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled)
            HorizontalScrollBarVisibility = ScrollableWidth > 0 ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden;
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
        base.OnMouseLeave(e);

        VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
        if (HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled)
            HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
    }

    /// <summary>
    /// 滚动数据改变更新隐藏按钮
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void ScrollContentChangeCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not HoverScrollViewer hoverScrollViewer)
        {
            return;
        }

        // The reset to false further down raises this callback again, and this check ignores that
        // second call.
        if ((bool)e.NewValue == true)
        {
            if (hoverScrollViewer.IsMouseOver)
            {
                hoverScrollViewer.VerticalScrollBarVisibility = hoverScrollViewer.ScrollableHeight > 0 ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden;
                if (hoverScrollViewer.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled)
                    hoverScrollViewer.HorizontalScrollBarVisibility = hoverScrollViewer.ScrollableWidth > 0 ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden;
            }
            else
            {
                hoverScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                if (hoverScrollViewer.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled)
                    hoverScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }

            // WPF raises no change callback when a property is set to the value it already has.
            // Without this reset, a later true would not count as a change and would not refresh
            // the bars.
            hoverScrollViewer.ScrollContentChange = false;
        }
    }

    public bool ScrollContentChange
    {
        get => (bool)GetValue(ScrollContentChangeProperty);
        set => SetValue(ScrollContentChangeProperty, value);
    }
}
