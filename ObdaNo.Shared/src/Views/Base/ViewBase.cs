/*
 * Base for window views that adds two shortcuts after the base key handling. Shift+F12 opens the
 * language editor dialog for the Admin user and passes the window's runtime type to the editor's
 * view model. F2 shows the system style settings window. Each shortcut refuses a second copy: the
 * editor by checking the opener's Tag, the style window by checking a flag on SystemStyleService.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.SysManagement;
using ObdaNo.Shared.Views.Common;
using ObdaNo.Shared.Views.SysManagement;
using System.Windows.Input;

namespace ObdaNo.Shared.Views.Base;

/// <summary>
/// Window 页面
/// </summary>
public abstract class ViewBase : WinWpf.Shared.Views.Base.ViewBase
{
    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift && e.Key == Key.F12)
        {
            OpenLangEditorView(this);
        }
        // This check is separate from the Shift+F12 check and ignores modifiers, so Shift+F2 or
        // Ctrl+F2 also opens the style window.
        if (e.Key == Key.F2)
        {
            OpenSystemStyleSettingView(this);
        }
    }

    private static void OpenLangEditorView(ViewBase opener)
    {
        var clientVar = Ioc.Default.GetRequiredService<ClientVar>();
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

    private static void OpenSystemStyleSettingView(ViewBase opener)
    {
        var viewModel = Ioc.Default.GetRequiredService<SystemStyleService>();
        if (viewModel.SystemStyleSettingViewIsShow)
        {
            return; // 只打开一个窗口
        }
        var window = Ioc.Default.GetRequiredService<SystemStyleSettingView>();
        window.Show();
    }
}
