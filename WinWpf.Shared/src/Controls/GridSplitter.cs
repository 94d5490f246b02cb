/*
 * Shows a preview line in a separate topmost window over the parent grid while the splitter is
 * dragged. The window is built once, moved and shown on mouse moves while the left button is held,
 * and hidden on button up. The splitter's Parent must be a Grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinWpf.Shared.Windows;

namespace WinWpf.Shared.Controls;

/// <summary>
/// GridSplitter
/// </summary>
public partial class GridSplitter : System.Windows.Controls.GridSplitter
{
    /// <summary>
    /// 自定义属性
    /// </summary>
    public static readonly DependencyProperty GridSplitterProperty =
        DependencyProperty.Register(
            nameof(GridSplitter),
            typeof(GridSplitter),
            typeof(GridSplitter),
            new PropertyMetadata(null));

    private readonly GridSplitterPreviewWindow _gridSplitterPreviewWindow;

    /// <summary>
    /// GridSplitter
    /// </summary>
    public GridSplitter()
    {
        InitializeComponent();
        // PreviewLine has Data, so it is a Path, and the Path overload runs: the window gets a
        // copy of the line, not the element itself.
        _gridSplitterPreviewWindow = new GridSplitterPreviewWindow(PreviewLine);
    }

    protected override void OnPreviewMouseMove(MouseEventArgs e)
    {
        var darg = PreviewLine.Data.Bounds;
        // This is a quarter of the grid width. For an 800-wide grid it is 200, so moves take
        // effect only for X from 200 to 800.
        var gridMinWidth = this.ParentGrid().ActualWidth * 2 / 8;
        var splitterPoint = e.GetPosition(this.ParentGrid()).X;
        if (splitterPoint >= gridMinWidth && splitterPoint <= this.ParentGrid().ActualWidth)
        {
            var of = this.ParentGrid().PointToScreen(darg.TopLeft);
            // 指定位置出现蓝线
            _gridSplitterPreviewWindow.Left = of.X + gridMinWidth;
            _gridSplitterPreviewWindow.Top = of.Y;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _gridSplitterPreviewWindow.Show();
            }
            // Outside that range the base handler is not called.
            base.OnPreviewMouseMove(e);
        }
    }

    private Grid ParentGrid() => (Grid)Parent;

    protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        _gridSplitterPreviewWindow.Hide();
        base.OnPreviewMouseLeftButtonUp(e);
    }
}
