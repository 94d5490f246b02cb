namespace WinWpf.Shared.Controls.Dialogs.Enums;

/// <summary>
/// 对话框按钮
/// </summary>
public enum DialogButton
{
    /// <summary>
    /// 是、否
    /// </summary>
    YesNoButtons,

    /// <summary>
    /// 确定、取消
    /// </summary>
    OkCancelButtons,

    /// <summary>
    /// 确定
    /// </summary>
    OkButtons,
}
