/*
 * Shows a success message and, once loaded, animates the tick path's stroke dash offset from 10 to
 * 0 over the given duration. When that animation completes it runs the supplied callback and
 * closes the enclosing dialog host with an OK result. Update swaps the message text while the
 * dialog is showing, and the button closes the dialog straight away.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using WinWpf.Shared.Controls.Base;

namespace WinWpf.Shared.Controls;

public partial class Success : AnimationDialogBase
{
    /// <summary>
    /// Set to null after its first call so the callback runs at most once.
    /// </summary>
    private EventHandler? _callback;
    private readonly DoubleAnimation _animation;

    /// <summary>
    /// 成功提示
    /// </summary>
    /// <param name="tips">显示的信息</param>
    /// <param name="duration">显示时间 3 秒</param>
    public Success(EventHandler callback, string tips = "Success", int duration = 3000)
    {
        InitializeComponent();
        _callback = callback;
        Tips.Text = tips;
        // With the default duration of 3000 ms, the offset moves from 10 to 0 over three seconds,
        // which draws the tick in.
        _animation = new()
        {
            From = 10.0,
            To = 0.0,
            Duration = TimeSpan.FromMilliseconds(duration)
        };
        _animation.Completed += Timeline_OnCompleted;
    }

    private void Timeline_OnCompleted(object? sender, EventArgs? e)
    {
        if (_callback != null)
        {
            _callback(sender, e);
            _callback = null;
        }

        MaterialDesignThemes.Wpf.DialogHost.CloseDialogCommand.Execute(System.Windows.Forms.DialogResult.OK, null);
    }

    public override void Update(string msg)
    {
        Tips.Text = msg;
    }

    private async void Success_OnLoaded(object sender, RoutedEventArgs e)
    {
        // Waits 100 ms after loading before moving focus and starting the tick animation.
        await Task.Delay(100);
        this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        tickPath.BeginAnimation(System.Windows.Shapes.Path.StrokeDashOffsetProperty, _animation);
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        MaterialDesignThemes.Wpf.DialogHost.CloseDialogCommand.Execute(System.Windows.Forms.DialogResult.OK, null);
    }
}
