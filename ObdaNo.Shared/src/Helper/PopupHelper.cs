using System.Windows.Controls.Primitives;

namespace ObdaNo.Shared.Helper;

/// <summary>
/// 弹出菜单 (Popup) 帮助类
/// </summary>
public static class PopupHelper
{
    /// <summary>
    /// 关闭所有打开窗口里已打开的 Popup
    /// </summary>
    public static void Close()
    {
        foreach (Window window in System.Windows.Application.Current.Windows)
        {
            Close(window);
        }
    }

    private static void Close(DependencyObject parent)
    {
        foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
        {
            if (child is Popup popup)
            {
                popup.IsOpen = false;
            }
            Close(child);
        }
    }
}
