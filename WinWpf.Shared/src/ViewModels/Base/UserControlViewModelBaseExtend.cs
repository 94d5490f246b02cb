using System.Threading.Tasks;
using System.Windows.Forms;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Controls.Dialogs.Enums;
using WinWpf.Shared.Views.Base;

namespace WinWpf.Shared.ViewModels.Base;

/// <summary>
/// 对话框服务
/// </summary>
public static class UserControlViewModelBaseExtend
{
    /// <summary>
    /// 错误对话框
    /// </summary>
    public static async Task<DialogResult> ShowError(this UserControlViewModelBase userControlViewModelBase,
        string text, string title =
            "Error") =>
        await ShowError(userControlViewModelBase?.View, text, title);

    /// <summary>
    /// 错误对话框
    /// </summary>
    public static async Task<DialogResult> ShowError(this UserControlViewBase userControlViewBase,
        string text, string title =
            "Error") =>
        userControlViewBase == null
            ? DialogResult.OK
            : await userControlViewBase.ParentView.ShowError(text, title)!;

    /// <summary>
    /// 消息对话框
    /// </summary>
    public static async Task<DialogResult> ShowInfo(this UserControlViewModelBase userControlViewModelBase,
        string text, string title =
            "Information") =>
        await ShowInfo(userControlViewModelBase?.View, text, title);

    /// <summary>
    /// 消息对话框
    /// </summary>
    public static async Task<DialogResult> ShowInfo(this UserControlViewBase userControlViewBase,
        string text, string title =
            "Information") =>
        userControlViewBase == null
            ? DialogResult.OK
            : await userControlViewBase.ParentView.ShowInfo(text, title)!;

    /// <summary>
    /// 成功提示
    /// </summary>
    public static async Task<DialogResult> ShowSuccess(this UserControlViewModelBase userControlViewModelBase,
        string msg = "Success",
           System.EventHandler callback = null, int duration = 3000) =>
        await ShowSuccess(userControlViewModelBase?.View, msg, callback, duration);

    /// <summary>
    /// 成功提示
    /// </summary>
    public static async Task<DialogResult> ShowSuccess(this UserControlViewBase userControlViewBase,
        string msg = "Success",
           System.EventHandler callback = null, int duration = 3000) =>
        userControlViewBase == null
            ? DialogResult.OK
            : await userControlViewBase.ParentView.ShowSuccess(msg, callback!, duration)!;

    /// <summary>
    /// 确认对话框
    /// </summary>
    public static async Task<DialogResult> ShowConfirm(this UserControlViewModelBase userControlViewModelBase,
        string text, string title =
            "Question") =>
        await ShowConfirm(userControlViewModelBase?.View, text, title);

    /// <summary>
    /// 确认对话框
    /// </summary>
    public static async Task<DialogResult> ShowConfirm(this UserControlViewBase userControlViewBase,
        string text, string title =
            "Question") =>
        userControlViewBase == null
            ? DialogResult.OK
            : await userControlViewBase.ParentView.ShowConfirm(text, title)!;

    /// <summary>
    /// 内容对话框
    /// </summary>
    public static async Task<DialogResult> ShowContent(this UserControlViewModelBase userControlViewModelBase,
        System.Windows.Controls.UserControl content, bool showButtons = true,
        DialogButton dialogButton = DialogButton.OkCancelButtons) =>
        await ShowContent(userControlViewModelBase?.View, content, showButtons, dialogButton);

    /// <summary>
    /// 内容对话框
    /// </summary>
    public static async Task<DialogResult> ShowContent(this UserControlViewBase userControlViewBase,
        System.Windows.Controls.UserControl content, bool showButtons = true,
        DialogButton dialogButton = DialogButton.OkCancelButtons) =>
        userControlViewBase == null
            ? DialogResult.OK
            : await userControlViewBase.ParentView.ShowContent(content, showButtons, dialogButton)!;

    /// <summary>
    /// 加载对话框
    /// </summary>
    public static Loading ShowLoading(this UserControlViewModelBase userControlViewModelBase, string msg = "Loading") =>
        ShowLoading(userControlViewModelBase?.View, msg);

    /// <summary>
    /// 加载对话框
    /// </summary>
    public static Loading ShowLoading(this UserControlViewBase userControlViewBase, string msg = "Loading") =>
        userControlViewBase?.ParentView.ShowLoading(msg)!;
}
