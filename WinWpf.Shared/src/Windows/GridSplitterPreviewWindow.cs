/*
 * Hosts a preview line in a borderless, transparent, topmost window that ignores hit testing and
 * sizes to the line.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using WinWpf.Shared.Controls;

namespace WinWpf.Shared.Windows;

public class GridSplitterPreviewWindow : Window
{
    public GridSplitterPreviewWindow(FrameworkElement previewLine)
    {
        WindowStyle = WindowStyle.None;
        AllowsTransparency = true;
        Background = Brushes.Transparent;
        ShowInTaskbar = false;
        Topmost = true;
        IsHitTestVisible = false;
        SizeToContent = SizeToContent.WidthAndHeight;
        // The element becomes the window's content, so it must not already have another parent.
        AddChild(previewLine);
    }

    public GridSplitterPreviewWindow(Path previewLine)
    {
        WindowStyle = WindowStyle.None;
        AllowsTransparency = true;
        Background = Brushes.Transparent;
        ShowInTaskbar = false;
        Topmost = true;
        IsHitTestVisible = false;
        SizeToContent = SizeToContent.WidthAndHeight;
        // Only Data and Fill are copied, so the original stays in its own tree. Stroke settings
        // are not copied.
        AddChild(new Path
        {
            Data = previewLine.Data,
            Fill = previewLine.Fill,
        });
    }
}
