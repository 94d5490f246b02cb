using System.Windows.Controls;

namespace WinWpf.Shared.Controls.Dialogs.Dialogs;

/// <summary>
/// 信息对话框
/// </summary>
public class InfoDialog : DialogBase
{
}

/// <summary>
/// 错误对话框
/// </summary>
public class ErrorDialog : DialogBase
{
}

/// <summary>
/// 警告对话框
/// </summary>
public class WarningDialog : DialogBase
{
}

/// <summary>
/// 内容对话框：主体为调用者的控件
/// </summary>
public class ContentDialog(UserControl content) : DialogBase
{
    protected override object Body => content;
}
