/*
 * Base for user-control views that adds a Shift+F12 shortcut to open the language editor dialog.
 * The shortcut acts only when the current user is Admin and the control's Tag is not "Opened". The
 * editor's view model receives the control's runtime type before the dialog is shown.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.ViewModels.SysManagement;
using ObdaNo.Shared.Views.SysManagement;
using System.Windows.Input;

namespace ObdaNo.Shared.Views.Base;

/// <summary>
/// UserControl 页面
/// </summary>
public abstract class UserControlViewBase : WinWpf.Shared.Views.Base.UserControlViewBase
{
    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        // Modifiers must equal Shift exactly, so Ctrl+Shift+F12 sets extra flags and does not
        // match.
        if (e.Key == Key.F12 && e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
        {
            OpenLangEditorView(this);
        }
    }

    private static void OpenLangEditorView(UserControlViewBase opener)
    {
        var clientVar = Ioc.Default.GetRequiredService<ClientVar>();
        // A null UserId makes the conditional expression null, which is not true, so the method
        // also returns then.
        if (clientVar.UserId?.Equals("Admin", StringComparison.OrdinalIgnoreCase) != true)
        {
            return;
        }
        if (opener.Tag is string tag && tag == "Opened")
        {
            return; // 只打开一个窗口
        }
        var window = Ioc.Default.GetRequiredService<LangEditorView>();
        var viewModel = window.ViewModel.AS<LangEditorViewModel>();
        viewModel.ViewType = opener.GetType(); // 记录当前视图类型
        window.Tag = "Opened"; // 标记已打开，防止重复打开
        window.ShowDialog(height: 768, width: 500);
    }
}
