using System.Windows.Controls;

namespace ObdaNo.Shared.Controls;

/// <summary>
/// 图片控件：ShowContextMenu 为 true 时带自己的右键菜单 (宿主视图可把它的菜单项并入)
/// </summary>
public class ImageX : Image
{
    public static readonly DependencyProperty ShowContextMenuProperty =
        DependencyProperty.Register(nameof(ShowContextMenu), typeof(bool), typeof(ImageX), new PropertyMetadata(false, OnShowContextMenuChanged));

    /// <summary>
    /// 是否显示右键菜单
    /// </summary>
    public bool ShowContextMenu
    {
        get => (bool)GetValue(ShowContextMenuProperty);
        set => SetValue(ShowContextMenuProperty, value);
    }

    private static void OnShowContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var imageX = (ImageX)d;
        if ((bool)e.NewValue)
        {
            imageX.ContextMenu ??= new ContextMenu();
        }
        else
        {
            imageX.ContextMenu = null;
        }
    }
}
