using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MaterialDesignThemes.Wpf;
using WinWpf.Shared.Controls.Dialogs.Enums;
using DialogResult = System.Windows.Forms.DialogResult;

namespace WinWpf.Shared.Controls.Dialogs;

/// <summary>
/// 对话框基类：图标、标题、内容与按钮，显示在窗口的 RootDialogHost 中
/// </summary>
public class DialogBase : UserControl
{
    public string Title { get; set; }

    public string Text { get; set; }

    public DialogButton DialogButtons { get; set; } = DialogButton.OkButtons;

    public PackIconKind IconKind { get; set; }

    public Brush IconBrush { get; set; }

    public bool ShowIcon { get; set; }

    public bool ShowButtons { get; set; } = true;

    /// <summary>
    /// 对话框主体，默认为内容文字
    /// </summary>
    protected virtual object Body => new TextBlock { Text = Text, TextWrapping = TextWrapping.Wrap, MaxWidth = 480 };

    /// <summary>
    /// 显示对话框，返回按下的按钮
    /// </summary>
    public Task<DialogResult> ShowDialog(RootDialogHost rootDialogHost)
    {
        var panel = new StackPanel { Margin = new Thickness(16), MinWidth = 280 };
        var header = new StackPanel { Orientation = Orientation.Horizontal };
        if (ShowIcon) header.Children.Add(new PackIcon { Kind = IconKind, Foreground = IconBrush, Margin = new Thickness(0, 0, 8, 0) });
        header.Children.Add(new TextBlock { Text = Title, FontWeight = FontWeights.Bold });
        panel.Children.Add(header);
        panel.Children.Add(new ContentControl { Content = Body, Margin = new Thickness(0, 12, 0, 12) });
        if (ShowButtons)
        {
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            var results = DialogButtons switch
            {
                DialogButton.YesNoButtons => new[] { DialogResult.Yes, DialogResult.No },
                DialogButton.OkCancelButtons => new[] { DialogResult.OK, DialogResult.Cancel },
                _ => new[] { DialogResult.OK },
            };
            foreach (var result in results)
            {
                buttons.Children.Add(new Button
                {
                    Content = result.ToString(),
                    MinWidth = 72,
                    Margin = new Thickness(8, 0, 0, 0),
                    Command = DialogHost.CloseDialogCommand,
                    CommandParameter = result,
                    IsDefault = result is DialogResult.Yes or DialogResult.OK,
                });
            }

            panel.Children.Add(buttons);
        }

        Content = panel;
        return ShowIn(rootDialogHost, this);
    }

    /// <summary>
    /// 在 RootDialogHost 中显示内容，直到以某个 DialogResult 关闭；窗口没有 RootDialogHost 时不显示
    /// </summary>
    internal static async Task<DialogResult> ShowIn(RootDialogHost rootDialogHost, object content)
    {
        if (rootDialogHost == null) return DialogResult.None;
        return await rootDialogHost.ShowDialog(content) is DialogResult result ? result : DialogResult.None;
    }
}
