/*
 * Extension methods let either a view model or its view show modal feedback dialogs, close its
 * window and center that window on screen. Each ViewModelBase overload only forwards its model's
 * View to the matching ViewBase overload, so the behaviour lives in one place. Every dialog
 * overload finds its host the same way: it uses the view's RootDialogHost property first and, if
 * that is null, searches the view's visual tree for a RootDialogHost named "RootDialogHost". The
 * awaited dialogs turn off the view's close button while they are open and set it back to enabled
 * in a finally block. They report the user's choice as a Windows Forms DialogResult.
 */
using System.Windows;
using MahApps.Metro.Controls;
using MaterialDesignThemes.Wpf;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Controls.Dialogs;
using WinWpf.Shared.Controls.Dialogs.Dialogs;
using WinWpf.Shared.Controls.Dialogs.Enums;
using WinWpf.Shared.Views.Base;

namespace WinWpf.Shared.ViewModels.Base;

/// <summary>
/// 视图模型基类 扩展
/// </summary>
public static class ViewModelBaseExtend
{
    /// <summary>
    /// 显示加载
    /// </summary>
    /// <param name="viewModelBase"></param>
    /// <param name="msg"></param>
    /// <returns></returns>
    public static Loading ShowLoading(this ViewModelBase viewModelBase, string msg = "Loading")
    {
        // A null view model is not rejected here; it passes a null view through, and the lookup
        // below then resolves the host to null.
        return ShowLoading(viewModelBase?.View, msg);
    }

    /// <summary>
    /// 显示加载
    /// </summary>
    /// <param name="view"></param>
    /// <param name="msg"></param>
    /// <returns></returns>
    public static Loading ShowLoading(this ViewBase view, string msg = "Loading")
    {
        // The named visual-tree search runs only when the property is null, and both
        // null-conditional accesses make the host null when the view itself is null.
        var rootDialogHost = view?.RootDialogHost ??
                             view?.FindChild<RootDialogHost>("RootDialogHost");

        // Unlike the other dialog methods, this one is synchronous and never touches
        // IsCloseButtonEnabled. It returns the Loading instance as soon as Show has run, so the
        // caller holds a reference to the overlay that is still on screen.
        var loading = new Loading(msg);

        loading.Show(rootDialogHost);

        return loading;
    }

    /// <summary>
    /// 显示成功
    /// </summary>
    /// <param name="viewModelBase"></param>
    /// <param name="msg"></param>
    /// <param name="callback">关闭回调</param>
    /// <param name="duration"></param>
    /// <returns></returns>
    public static async Task<System.Windows.Forms.DialogResult> ShowSuccess(this ViewModelBase viewModelBase,
        string msg = "Success", EventHandler? callback = null, int duration = 3000)
    {
        // The optional close callback and the duration, 3000 by default, are forwarded unchanged
        // to the view overload.
        return await ShowSuccess(viewModelBase?.View, msg, callback, duration);
    }

    /// <summary>
    /// 显示成功
    /// </summary>
    /// <param name="view"></param>
    /// <param name="msg"></param>
    /// <param name="callback">关闭回调</param>
    /// <param name="duration"></param>
    /// <returns></returns>
    public static async Task<System.Windows.Forms.DialogResult> ShowSuccess(this ViewBase view, string msg = "Success",
        EventHandler? callback = null, int duration = 3000)
    {
        try
        {
            // The close button is disabled before the await so the window cannot be closed while
            // the dialog is open. The finally block re-enables it when the dialog finishes and
            // also when showing it throws.
            if (view is not null) view.IsCloseButtonEnabled = false;

            var rootDialogHost = view?.RootDialogHost ??
                                 view?.FindChild<RootDialogHost>("RootDialogHost");

            // Success is the only dialog here shown with ShowAsync rather than ShowDialog. The
            // close callback goes into its constructor, not into a property.
            return await new Success(callback, msg, duration).ShowAsync(rootDialogHost);
        }
        finally
        {
            // This sets the button to true, not back to whatever value it had before the call.
            if (view is not null) view.IsCloseButtonEnabled = true;
        }
    }

    /// <summary>
    /// 显示信息
    /// </summary>
    /// <param name="viewModelBase"></param>
    /// <param name="text"></param>
    /// <param name="title"></param>
    /// <returns></returns>
    public static async Task<System.Windows.Forms.DialogResult> ShowInfo(this ViewModelBase viewModelBase, string text,
        string title = "Information")
    {
        return await ShowInfo(viewModelBase?.View, text, title);
    }

    /// <summary>
    /// 显示信息
    /// </summary>
    /// <param name="view"></param>
    /// <param name="text"></param>
    /// <param name="title"></param>
    /// <returns></returns>
    public static async Task<System.Windows.Forms.DialogResult> ShowInfo(this ViewBase view, string text,
        string title = "Information")
    {
        try
        {
            if (view is not null) view.IsCloseButtonEnabled = false;

            var rootDialogHost = view?.RootDialogHost ??
                                 view?.FindChild<RootDialogHost>("RootDialogHost");

            // An information dialog has only the OK button set, so its result comes from that
            // single button.
            var @return = await new InfoDialog
            {
                Title = title,
                Text = text,
                DialogButtons = DialogButton.OkButtons,
                IconKind = PackIconKind.InformationOutline,
                IconBrush = System.Windows.Media.Brushes.Blue,
                ShowIcon = true,
            }.ShowDialog(rootDialogHost);

            return @return;
        }
        finally
        {
            if (view is not null) view.IsCloseButtonEnabled = true;
        }
    }

    /// <summary>
    /// 显示警报
    /// </summary>
    /// <param name="viewModelBase"></param>
    /// <param name="text"></param>
    /// <param name="title"></param>
    /// <returns></returns>
    public static async Task<System.Windows.Forms.DialogResult> ShowAlert(this ViewModelBase viewModelBase,
        string text,
        string title = "Alert")
    {
        return await ShowAlert(viewModelBase?.View, text, title);
    }

    /// <summary>
    /// 显示警报
    /// </summary>
    /// <param name="view"></param>
    /// <param name="text"></param>
    /// <param name="title"></param>
    /// <returns></returns>
    public static async Task<System.Windows.Forms.DialogResult> ShowAlert(this ViewBase view, string text,
        string title = "Alert")
    {
        try
        {
            if (view is not null) view.IsCloseButtonEnabled = false;

            var rootDialogHost = view?.RootDialogHost ??
                                 view?.FindChild<RootDialogHost>("RootDialogHost");

            // Yes/No buttons let the caller tell the user's two answers apart in the returned
            // DialogResult.
            var dialogResult = await new AlertDialog
            {
                Title = title,
                Text = text,
                DialogButtons = DialogButton.YesNoButtons,
                IconKind = PackIconKind.Alert,
                IconBrush = System.Windows.Media.Brushes.Red,
                ShowIcon = true,
            }.ShowDialog(rootDialogHost);

            return dialogResult;
        }
        finally
        {
            if (view is not null) view.IsCloseButtonEnabled = true;
        }
    }

    /// <summary>
    /// 显示错误
    /// </summary>
    /// <param name="viewModelBase"></param>
    /// <param name="text"></param>
    /// <param name="title"></param>
    /// <returns></returns>
    public static async Task<System.Windows.Forms.DialogResult> ShowError(this ViewModelBase viewModelBase,
        string text,
        string title = "Error")
    {
        return await ShowError(viewModelBase?.View, text, title);
    }

    /// <summary>
    /// 显示错误
    /// </summary>
    /// <param name="view"></param>
    /// <param name="text"></param>
    /// <param name="title"></param>
    /// <returns></returns>
    public static async Task<System.Windows.Forms.DialogResult> ShowError(this ViewBase view, string text,
        string title = "Error")
    {
        try
        {
            if (view is not null) view.IsCloseButtonEnabled = false;

            var rootDialogHost = view?.RootDialogHost ??
                                 view?.FindChild<RootDialogHost>("RootDialogHost");

            // A null text falls back to the title, so ShowError(null) shows "Error" as both the
            // heading and the body. No other method here has this fallback.
            var dialogResult = await new ErrorDialog
            {
                Title = title,
                Text = text ?? title,
                DialogButtons = DialogButton.OkButtons,
                IconKind = PackIconKind.Error,
                IconBrush = System.Windows.Media.Brushes.Red,
                ShowIcon = true,
            }.ShowDialog(rootDialogHost);

            return dialogResult;
        }
        finally
        {
            if (view is not null) view.IsCloseButtonEnabled = true;
        }
    }

    /// <summary>
    /// 显示警告
    /// </summary>
    /// <param name="viewModelBase"></param>
    /// <param name="text"></param>
    /// <param name="title"></param>
    /// <returns></returns>
    public static async Task<System.Windows.Forms.DialogResult> ShowWarning(this ViewModelBase viewModelBase,
        string text,
        string title = "Warning")
    {
        return await ShowWarning(viewModelBase?.View, text, title);
    }

    /// <summary>
    /// 显示警告
    /// </summary>
    /// <param name="view"></param>
    /// <param name="text"></param>
    /// <param name="title"></param>
    /// <returns></returns>
    public static async Task<System.Windows.Forms.DialogResult> ShowWarning(this ViewBase view, string text,
        string title = "Warning")
    {
        try
        {
            if (view is not null) view.IsCloseButtonEnabled = false;

            var rootDialogHost = view?.RootDialogHost ??
                                 view?.FindChild<RootDialogHost>("RootDialogHost");

            // The warning reuses the Alert icon from ShowAlert but draws it in dark goldenrod and
            // offers only OK, so the user cannot choose between answers.
            var dialogResult = await new WarningDialog
            {
                Title = title,
                Text = text,
                DialogButtons = DialogButton.OkButtons,
                IconKind = PackIconKind.Alert,
                IconBrush = System.Windows.Media.Brushes.DarkGoldenrod,
                ShowIcon = true,
            }.ShowDialog(rootDialogHost);

            return dialogResult;
        }
        finally
        {
            if (view is not null) view.IsCloseButtonEnabled = true;
        }
    }

    /// <summary>
    /// 显示确认
    /// </summary>
    /// <param name="viewModelBase"></param>
    /// <param name="text"></param>
    /// <param name="title"></param>
    /// <returns></returns>
    public static async Task<System.Windows.Forms.DialogResult> ShowConfirm(this ViewModelBase viewModelBase,
        string text,
        string title = "Question")
    {
        return await ShowConfirm(viewModelBase?.View, text, title);
    }

    /// <summary>
    /// 显示确认
    /// </summary>
    /// <param name="view"></param>
    /// <param name="text"></param>
    /// <param name="title"></param>
    /// <returns></returns>
    public static async Task<System.Windows.Forms.DialogResult> ShowConfirm(this ViewBase view, string text,
        string title = "Question")
    {
        try
        {
            if (view is not null) view.IsCloseButtonEnabled = false;

            var rootDialogHost = view?.RootDialogHost ??
                                 view?.FindChild<RootDialogHost>("RootDialogHost");

            // A confirmation reuses AlertDialog with the same Yes/No buttons and red brush as
            // ShowAlert. Only the question-mark icon and the default title "Question" differ.
            var dialogResult = await new AlertDialog
            {
                Title = title,
                Text = text,
                DialogButtons = DialogButton.YesNoButtons,
                IconKind = PackIconKind.HelpCircleOutline,
                IconBrush = System.Windows.Media.Brushes.Red,
                ShowIcon = true,
            }.ShowDialog(rootDialogHost);

            return dialogResult;
        }
        finally
        {
            if (view is not null) view.IsCloseButtonEnabled = true;
        }
    }

    /// <summary>
    /// 显示内容
    /// </summary>
    /// <param name="viewModelBase"></param>
    /// <param name="content"></param>
    /// <param name="showButtons"></param>
    /// <param name="dialogButton"></param>
    /// <returns></returns>
    public static async Task<System.Windows.Forms.DialogResult> ShowContent(this ViewModelBase viewModelBase,
        System.Windows.Controls.UserControl content, bool showButtons = true,
        DialogButton dialogButton = DialogButton.OkCancelButtons)
    {
        // The caller's UserControl goes through unchanged; by default buttons are shown and set to
        // OK/Cancel.
        return await ShowContent(viewModelBase?.View, content, showButtons, dialogButton);
    }

    /// <summary>
    /// 显示内容
    /// </summary>
    /// <param name="view"></param>
    /// <param name="content"></param>
    /// <param name="showButtons"></param>
    /// <param name="dialogButton"></param>
    /// <returns></returns>
    public static async Task<System.Windows.Forms.DialogResult> ShowContent(this ViewBase view,
        System.Windows.Controls.UserControl content,
        bool showButtons = true,
        DialogButton dialogButton = DialogButton.OkCancelButtons)
    {
        try
        {
            if (view is not null) view.IsCloseButtonEnabled = false;

            var rootDialogHost = view?.RootDialogHost ??
                                 view?.FindChild<RootDialogHost>("RootDialogHost");

            // The caller's control is hosted inside the dialog. Setting showButtons to false hides
            // the button row, which leaves closing the dialog to the content or the dialog itself.
            var dialogResult = await new ContentDialog(content)
            {
                ShowButtons = showButtons,
                DialogButtons = dialogButton
            }.ShowDialog(rootDialogHost);

            return dialogResult;
        }
        finally
        {
            if (view is not null) view.IsCloseButtonEnabled = true;
        }
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    /// <param name="viewModelBase"></param>
    public static void Close(this ViewModelBase viewModelBase)
    {
        // The null check keeps a null view model from dereferencing View. The view overload then
        // handles a null View on its own.
        if (viewModelBase != null) Close(viewModelBase.View);
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    /// <param name="view"></param>
    public static void Close(this ViewBase view)
    {
        var dispatcherObject = view;
        // CheckAccess is true only on the thread that owns the view's dispatcher, and only there
        // is Close called directly. From any other thread, Dispatcher.Invoke marshals the close
        // and blocks until it has run. For a null view the comparison with true fails and the
        // null-conditional in the else branch skips the call, so nothing happens.
        if (dispatcherObject?.CheckAccess() == true)
        {
            view.Close();
        }
        else
        {
            dispatcherObject?.Dispatcher.Invoke(view.Close);
        }
    }

    /// <summary>
    /// 窗口居中
    /// </summary>
    /// <param name="viewModelBase"></param>
    public static void CenterWindow(this ViewModelBase viewModelBase)
    {
        // Only the model is null-checked here. A non-null model whose View is null still calls the
        // extension, which then returns early because an extension method can receive a null
        // receiver.
        viewModelBase?.View.CenterWindow();
    }

    /// <summary>
    /// 窗口居中
    /// </summary>
    /// <param name="view"></param>
    public static void CenterWindow(this ViewBase view)
    {
        // A null view is ignored instead of throwing.
        if (view == null) return;

        // SystemParameters.WorkArea is the primary screen's area minus the taskbar, so centering
        // ignores which monitor the window is on.
        var windowWidth = SystemParameters.WorkArea.Width;
        var windowHeight = SystemParameters.WorkArea.Height;
        // Half the free space plus the work area's own offset gives the position. For a 1920×1040
        // work area at (0,0) and an 800×600 window, left = (1920−800)/2 = 560 and top =
        // (1040−600)/2 = 220. With a 40-pixel taskbar docked on the left, WorkArea.Left is 40, so
        // left becomes 40 + (1880−800)/2 = 580.
        var left = (windowWidth - view.Width) / 2 + SystemParameters.WorkArea.Left;
        var top = (windowHeight - view.Height) / 2 + SystemParameters.WorkArea.Top;

        // The position is written straight to Left and Top, which moves the window immediately if
        // it is shown; the size is left unchanged.
        view.Left = left;
        view.Top = top;
    }
}
