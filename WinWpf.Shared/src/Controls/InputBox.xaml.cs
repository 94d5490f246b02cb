/*
 * Dialog content for a MaterialDesign DialogHost that exposes the title, prompt, placeholder,
 * input text and button labels for binding, plus two commands that close the dialog. The result is
 * a Windows Forms DialogResult (Yes for OK, No for close), so the opener checks it before reading
 * Input.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Furion.Localization;
using MaterialDesignThemes.Wpf;

namespace WinWpf.Shared.Controls;

/// <summary>
///     输入框弹窗组件
/// </summary>
[ObservableObject]
public partial class InputBox : System.Windows.Controls.UserControl
{
    public InputBox()
    {
        InitializeComponent();
    }

    [RelayCommand]
    private void CloseDialog()
    {
        // With a null target, the routed command starts from the keyboard focus, so it reaches the
        // host only while focus is inside this control.
        DialogHost.CloseDialogCommand.Execute(System.Windows.Forms.DialogResult.No, null);
    }

    [RelayCommand]
    private void OkDialog()
    {
        DialogHost.CloseDialogCommand.Execute(System.Windows.Forms.DialogResult.Yes, null);
    }

    /// <summary>
    /// 标题
    /// </summary>
    [ObservableProperty]
    private string _title;

    /// <summary>
    /// 提示信息
    /// </summary>
    [ObservableProperty]
    private string? _prompt;

    /// <summary>
    /// 占位符
    /// </summary>
    [ObservableProperty]
    private string? _placeHolder;

    /// <summary>
    /// 输入框内容
    /// </summary>
    [ObservableProperty]
    private string _input;

    /// <summary>
    /// 确定按钮文本
    /// </summary>
    [ObservableProperty]
    private string? _okButtonText = L.Text["确认"];

    /// <summary>
    /// 关闭按钮文本
    /// </summary>
    [ObservableProperty]
    private string? _closeButtonText = L.Text["取消"];
}
