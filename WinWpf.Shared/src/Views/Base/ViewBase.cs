/*
 * Base for the application's MahApps Metro windows. The constructor applies the shared title
 * templates, icon, culture and flow direction, and subscribes the Loaded, Closing and Closed
 * handlers, which forward to the view model in DataContext. CloseType decides what closing means.
 * Minimize cancels the close and hides the window, and Exit just closes it. Silence or Shutdown
 * also stop the host application once the window has closed and been disposed. Esc closes the
 * window when CanCloseByEsc is set, and other keys run commands registered in KeyCommands.
 */
using Furion.DependencyInjection;
using CommunityToolkit.Mvvm.DependencyInjection;
using Infrastructure.Shared.Models;
using MahApps.Metro.Controls;
using Microsoft.Extensions.Hosting;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using WinWpf.Base.Shared.Extensions;
using WinWpf.Shared.Controls.Dialogs;
using WinWpf.Shared.Helpers;
using WinWpf.Shared.Services;
using WinWpf.Shared.ViewModels.Base;

namespace WinWpf.Shared.Views.Base;

/// <summary>
/// 视图基类
/// </summary>
public abstract class ViewBase : MetroWindow, ITransient
{
    /// <summary>
    /// 是否可通过Esc关闭视图
    /// </summary>
    public bool CanCloseByEsc { get; set; } = true;

    /// <summary>
    /// 关闭方式
    /// </summary>
    public CloseType CloseType { get; set; } = CloseType.Exit;

    /// <summary>
    /// 是否是Win7
    /// </summary>
    public static bool IsWindow7 { get; set; } = Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1;

    /// <summary>
    /// Set once by Dispose so that later calls return at once.
    /// </summary>
    private bool _isDispose;

    #region 构造函数

    /// <summary>
    /// 构造函数
    /// </summary>
    protected ViewBase()
    {
        // FindResource throws when a key is missing, so these templates must be findable when any
        // window is constructed.
        IconTemplate = FindResource("IconTemplate") as DataTemplate;
        TitleTemplate = FindResource("TitleTemplate") as DataTemplate;
        TitleCharacterCasing = CharacterCasing.Normal;
        TitleBarHeight = 24;
        IconBitmapScalingMode = BitmapScalingMode.HighQuality;
        Language = XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.Name);
        FlowDirection = FlowDirectionHelper.GetFlowDirection();
        // Needs Ioc.Default configured with an IconService before any window is constructed;
        // GetRequiredService throws otherwise.
        Icon = Ioc.Default.GetRequiredService<IconService>().ApplicationIcon;
        Loaded += LoadedEventHandle;
        Closing += ClosingEventHandle;
        Closed += ClosedEventHandle;
        // Applied when the OS version is 6.1.
        if (IsWindow7)
        {
            WindowStyle = WindowStyle.None;
        }
    }

    #endregion 构造函数

    #region 显示子控件弹窗

    /// <summary>
    /// 显示无权限页面
    /// </summary>
    public void ShowNoAccessPage()
    {
        // Replaces the entire window content with the NoAccess resource.
        Content = FindResource("NoAccess");
        ShowCloseButton = true;
    }

    #endregion 显示子控件弹窗

    #region 属性

    /// <summary>
    /// 视图模型
    /// </summary>
    public ViewModelBase ViewModel => DataContext as ViewModelBase;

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
        base.OnKeyDown(e);

        // Esc is checked before the input-element test, so it closes the window even while a text
        // box has focus. It uses plain Close, so the current CloseType still decides the outcome;
        // Minimize, for example, only hides the window.
        if (e.Key == Key.Escape && CanCloseByEsc)
        {
            Close();
            return;
        }

        if ((e.Source as FrameworkElement).CanReceiveKeyboardInput() == true)
        {
            return;
        }

        // Same command lookup as in UserControlViewBase: Handled is set only when the command
        // actually runs.
        if (!KeyCommands.TryGetValue(e.Key, out ICommandSource commandSource))
        {
            return;
        }

        if (commandSource.Command.CanExecute(commandSource.CommandParameter))
        {
            commandSource.Command.Execute(commandSource.CommandParameter);
            e.Handled = true;
        }
    }

    #endregion 属性

    #region 关闭视图方法

    /// <summary>
    /// 关闭视图
    /// </summary>
    /// <param name="closeType"></param>
    public void Close(CloseType closeType)
    {
        // CloseType is stored before acting so that the Closing and Closed handlers see it.
        // Minimize hides without closing, and any value not listed is only stored.
        CloseType = closeType;
        switch (closeType)
        {
            case CloseType.Minimize:
                Hide();
                return;

            case CloseType.Silence:
            case CloseType.Shutdown:
            case CloseType.Exit:
                Close();
                break;
        }
    }

    /// <summary>
    /// 显示视图(弹窗方式)
    /// </summary>
    /// <param name="owner">所有者</param>
    /// <param name="showInTaskbar">是否显示任务栏图标</param>
    /// <param name="width">宽度</param>
    /// <param name="minWidth">最小宽度</param>
    /// <param name="maxWidth">最大宽度</param>
    /// <param name="height">高度</param>
    /// <param name="minHeight">最小高度</param>
    /// <param name="maxHeight">最大高度</param>
    /// <returns></returns>
    public new bool? ShowDialog(Window owner = null, bool showInTaskbar = false, double? width = null, double? minWidth = null, double? maxWidth = null, double? height = null, double? minHeight = null, double? maxHeight = null)
    {
        ShowInTaskbar = showInTaskbar;
        // The owner defaults to the main window. A window can't own itself, so the guard skips
        // that case, for example when the main window itself is shown as a dialog.
        owner ??= System.Windows.Application.Current.MainWindow;
        if (this != owner)
        {
            Owner = owner;
        }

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
        // Blocks until the window closes.
        return base.ShowDialog();
    }

    #endregion 关闭视图方法

    /// <summary>
    /// 处理鼠标左键按下事件
    /// </summary>
    /// <param name="e"></param>
    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        // DragMove throws when the left button is no longer pressed; the exception is swallowed so
        // a click never escapes as an error.
        try
        {
            DragMove();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// 转换视图类型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T AS<T>() where T : ViewBase => this as T;

    #region 事件

    /// <summary>
    /// 绑定视图模型方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public virtual async void LoadedEventHandle(object sender, RoutedEventArgs e)
    {
        if (ViewModel != null)
        {
            await ViewModel.Loaded(sender, e);
        }
    }

    /// <summary>
    /// 绑定视图模型方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public virtual async void ClosingEventHandle(object sender, CancelEventArgs e)
    {
        // Cancel is set before any await, which WPF needs because it reads the flag when this
        // async void handler first yields. The same limit applies to the view model: its Closing
        // can cancel only before its own first await.
        if (CloseType == CloseType.Minimize)
        {
            e.Cancel = true;
            if (Visibility != Visibility.Hidden)
            {
                Hide();
            }
            return;
        }
        if (ViewModel != null)
        {
            await ViewModel.Closing(sender, e);
        }
    }

    /// <summary>
    /// 绑定视图模型方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public virtual async void ClosedEventHandle(object sender, EventArgs e)
    {
        // The view model is told before Dispose clears DataContext; only after that is the
        // application stopped for Silence or Shutdown.
        if (ViewModel != null)
        {
            await ViewModel.Closed(sender, e);
        }
        Dispose();
        switch (CloseType)
        {
            case CloseType.Silence:
            case CloseType.Shutdown:
                Ioc.Default.GetRequiredService<IHostApplicationLifetime>().StopApplication();
                break;
        }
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
        // Unsubscribes the window's own handlers; Dispose runs from inside the Closed handler
        // itself.
        Loaded -= LoadedEventHandle;
        Closing -= ClosingEventHandle;
        Closed -= ClosedEventHandle;
        if (ViewModel != null)
        {
            ViewModel.WeakReferenceView = null;
        }

        DataContext = null;
        RootDialogHost = null;
        _keyCommands = null;
        Icon = null;
        _isDispose = true;
    }

    #endregion 事件
}
