/*
 * Base for WPF user controls hosted inside a ViewBase window or shown as a dialog of their own. On
 * Loaded it finds the enclosing ViewBase window, keeps it through a weak reference, subscribes to
 * its Closed event and forwards Loaded to the view model in DataContext. When that window closes,
 * it forwards Closed to the view model and then tears itself down with Dispose. KeyCommands maps
 * keys to command sources. ShowDialog wraps the control in a UserControlHost window from the
 * container when there is no parent window yet.
 */
using Furion.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using WinWpf.Base.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using CommunityToolkit.Mvvm.DependencyInjection;
using WinWpf.Shared.Helpers;
using WinWpf.Shared.Controls.Dialogs;
using Z.ExtensionMethods.VB;

namespace WinWpf.Shared.Views.Base;

/// <summary>
/// 用户控件视图基类
/// </summary>
public abstract class UserControlViewBase : UserControl, ITransient
{
    /// <summary>
    /// 是否忽略第一次加载
    /// </summary>
    public bool IgnoreFirstLoad { get; set; }

    /// <summary>
    /// Becomes true on the first Loaded event; its only use is to let IgnoreFirstLoad skip that one
    /// event.
    /// </summary>
    private bool _isLoaded;

    /// <summary>
    /// Set once by Dispose so that later calls return at once.
    /// </summary>
    private bool _isDispose;

    #region 构造函数

    /// <summary>
    /// 构造函数
    /// </summary>
    protected UserControlViewBase()
    {
        Language = XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.Name);
        FlowDirection = FlowDirectionHelper.GetFlowDirection();
        // Removed again in Dispose.
        Loaded += LoadedEventHandle;
    }

    #endregion 构造函数

    #region 显示子控件弹窗

    public void ShowNoAccessPage()
    {
        // Replaces the whole control content with the NoAccess resource; FindResource throws if
        // that key is not found.
        Content = null;
        Content = FindResource("NoAccess");
        var parentView = ParentView;
        if (parentView != null)
        {
            // The close button is turned on so the replaced page can still be left; without a
            // parent window, only the content changes.
            parentView.ShowCloseButton = true;
        }
    }

    public void ShowReaderNotConnectPage()
    {
        Content = null;
        Content = FindResource("ReaderNotConnect");
        var parentView = ParentView;
        if (parentView != null)
        {
            parentView.ShowCloseButton = true;
        }
    }

    #endregion 显示子控件弹窗

    #region 属性

    /// <summary>
    /// 视图模型
    /// </summary>
    public UserControlViewModelBase ViewModel => DataContext as UserControlViewModelBase;

    /// <summary>
    /// 父级视图
    /// </summary>
    public ViewBase ParentView => WeakReferenceParentView switch
    {
        null => null,
        _ => WeakReferenceParentView.TryGetTarget(out var x) ? x : null
    };

    /// <summary>
    /// 父级视图弱引用
    /// </summary>
    public WeakReference<ViewBase> WeakReferenceParentView { get; set; }

    /// <summary>
    /// 弹出对话框
    /// </summary>
    public RootDialogHost RootDialogHost { get; set; }

    /// <summary>
    /// 键盘命令
    /// </summary>
    public Dictionary<Key, ICommandSource> KeyCommands => _keyCommands ??= [];

    private Dictionary<Key, ICommandSource> _keyCommands;

    /// <summary>
    /// 处理按键下事件
    /// </summary>
    /// <param name="e"></param>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Keys from elements for which the extension reports keyboard input are left alone, so
        // typing in them never fires a shortcut.
        if ((e.Source as FrameworkElement).CanReceiveKeyboardInput() == true)
        {
            return;
        }

        if (!KeyCommands.TryGetValue(e.Key, out var commandSource))
        {
            return;
        }

        // A command runs only if CanExecute allows it, and only then is the key marked handled;
        // otherwise the event keeps routing.
        if (commandSource.Command.CanExecute(commandSource.CommandParameter))
        {
            commandSource.Command.Execute(commandSource.CommandParameter);
            e.Handled = true;
        }
    }

    #endregion 属性

    /// <summary>
    /// 关闭视图
    /// </summary>
    public void Close()
    {
        (ParentView as Window)?.Close();
    }

    /// <summary>
    /// 视图对话框结果
    /// </summary>
    public bool? DialogResult
    {
        // Only meaningful when the parent is a Window: the getter returns null otherwise and the
        // setter ignores the value.
        get => (ParentView as Window)?.DialogResult;
        set
        {
            if (ParentView is not Window x)
            {
                return;
            }
            x.DialogResult = value;
        }
    }

    /// <summary>
    /// 显示对话框
    /// </summary>
    /// <param name="owner">所有者</param>
    /// <param name="showInTaskbar">是否显示任务栏图标</param>
    /// <param name="width">宽度</param>
    /// <param name="minWidth">最小宽度</param>
    /// <param name="maxWidth">最大宽度</param>
    /// <param name="height">高度</param>
    /// <param name="minHeight">最小高度</param>
    /// <param name="maxHeight">最大高度</param>
    /// <param name="showCloseButton">是否显示关闭按钮</param>
    /// <param name="sizeToContent">窗口是否按内容定尺寸</param>
    /// <returns></returns>
    public bool? ShowDialog(Window owner = null, bool showInTaskbar = false, double? width = null, double? minWidth = null, double? maxWidth = null, double? height = null, double? minHeight = null, double? maxHeight = null, bool? showCloseButton = null, bool sizeToContent = false)
    {
        // Without a parent window, a UserControlHost window is taken from the container and gets a
        // RootDialogHost wrapping this control as its content. The weak parent reference is set
        // later by LoadedEventHandle once the control loads inside that window.
        var parentView = ParentView;
        if (parentView.IsNull())
        {
            parentView = Ioc.Default.GetRequiredService<UserControlHost>();
            RootDialogHost rootDialogeHost = new()
            {
                Content = this
            };
            parentView.Content = rootDialogeHost;
        }

        // These sizes apply to the control itself, not to the window; width and height are also
        // passed on to the window below.
        if (width != null)
        {
            Width = width.Value;
        }
        if (minWidth != null)
        {
            MinWidth = minWidth.Value;
        }
        if (maxWidth != null)
        {
            MaxWidth = maxWidth.Value;
        }
        if (height != null)
        {
            Height = height.Value;
        }
        if (minHeight != null)
        {
            MinHeight = minHeight.Value;
        }
        if (maxHeight != null)
        {
            MaxHeight = maxHeight.Value;
        }
        if (showCloseButton != null)
        {
            parentView.ShowCloseButton = showCloseButton.Value;
        }
        if (sizeToContent)
        {
            // The window then sizes itself to its content.
            parentView.SizeToContent = SizeToContent.WidthAndHeight;
        }
        // Blocks until the window closes and returns its dialog result; the window defaults its
        // owner to the main window.
        return parentView.ShowDialog(owner, showInTaskbar, width, height: height);
    }

    /// <summary>
    /// 转换视图类型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T AS<T>() where T : UserControlViewBase => this as T;

    #region 事件

    /// <summary>
    /// 绑定视图模型方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public virtual async void LoadedEventHandle(object sender, RoutedEventArgs e)
    {
        // The first Loaded event only marks the control as loaded when IgnoreFirstLoad is set,
        // skipping parent lookup and the view model; later Loaded events always run in full.
        if (!_isLoaded)
        {
            _isLoaded = true;
            if (IgnoreFirstLoad)
            {
                return;
            }
        }

        // The parent is looked up until one is found, and only a ViewBase window counts. Because
        // the reference stays set until Dispose, Closed is subscribed at most once per parent.
        if (WeakReferenceParentView == null)
        {
            if (Window.GetWindow(sender as DependencyObject) is ViewBase window)
            {
                WeakReferenceParentView = new WeakReference<ViewBase>(window);
                window.Closed += ParentClosedEventHandle;
            }
        }

        if (ViewModel != null)
        {
            await ViewModel.Loaded(sender, e);
        }
    }

    /// <summary>
    /// 释放视图
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public virtual async void ParentClosedEventHandle(object sender, EventArgs e)
    {
        // The view model is told first, because Dispose clears DataContext and ViewModel would
        // then be null.
        if (ViewModel != null)
        {
            await ViewModel.Closed(sender, e);
        }
        Dispose();
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    public virtual void Dispose()
    {
        if (_isDispose)
        {
            return;
        }
        Loaded -= LoadedEventHandle;
        // Unsubscribes while the weak reference still points at the parent, before it is cleared
        // below.
        if (ParentView != null)
        {
            ParentView.Closed -= ParentClosedEventHandle;
        }
        if (ViewModel != null)
        {
            // Cuts the view model's link back to this view.
            ViewModel.WeakReferenceView = null;
        }

        DataContext = null;
        RootDialogHost  = null;
        _keyCommands = null;
        WeakReferenceParentView = null;

        _isDispose = true;
    }

    #endregion 事件
}
