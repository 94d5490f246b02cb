using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WinWpf.Base.Shared.Extensions;

/// <summary>
/// 控件扩展
/// </summary>
public static class FrameworkElementExtension
{
    /// <summary>
    /// 是否为接收键盘输入的控件（文本框、密码框、可编辑的下拉框、日期框）；为空时返回 null
    /// </summary>
    public static bool? CanReceiveKeyboardInput(this FrameworkElement element)
    {
        if (element == null) return null;
        return element is TextBoxBase or PasswordBox or DatePicker || element is ComboBox { IsEditable: true };
    }
}
