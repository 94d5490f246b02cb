using MaterialDesignThemes.Wpf;
using WinWpf.Shared.Controls.Dialogs;
using DialogResult = System.Windows.Forms.DialogResult;

namespace WinWpf.Shared.Controls.Base;

/// <summary>
/// 动画提示基类（加载、成功）：显示在窗口的 RootDialogHost 中，Dispose 时关闭
/// </summary>
public abstract class AnimationDialogBase : System.Windows.Controls.UserControl, IDisposable
{
    private RootDialogHost _rootDialogHost;

    /// <summary>
    /// 更新提示内容
    /// </summary>
    public abstract void Update(string msg);

    /// <summary>
    /// 显示，不等待关闭
    /// </summary>
    public void Show(RootDialogHost rootDialogHost)
    {
        _ = ShowAsync(rootDialogHost);
    }

    /// <summary>
    /// 显示，关闭时返回结果
    /// </summary>
    public Task<DialogResult> ShowAsync(RootDialogHost rootDialogHost)
    {
        _rootDialogHost = rootDialogHost;
        return DialogBase.ShowIn(rootDialogHost, this);
    }

    /// <summary>
    /// 显示，关闭时返回结果
    /// </summary>
    public Task<DialogResult> ShowDialog(RootDialogHost rootDialogHost) => ShowAsync(rootDialogHost);

    /// <summary>
    /// 关闭（仍在显示本提示时）
    /// </summary>
    public void Dispose()
    {
        var host = _rootDialogHost;
        _rootDialogHost = null;
        host?.Dispatcher.Invoke(() =>
        {
            if (host.DialogContent == this) host.Close(DialogResult.Cancel);
        });
    }
}
