/*
 * Shows a loading message that starts as the constructor argument and can be replaced later
 * through Update.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace WinWpf.Shared.Controls;

/// <summary>
///     加载提示界面
/// </summary>
public partial class Loading
{
    public Loading(string? tips = "Loading...")
    {
        this.InitializeComponent();
        Tips.Text = tips;
    }

    /// <summary>
    /// 更新内容
    /// </summary>
    /// <param name="msg"></param>
    public override void Update(string msg)
    {
        Tips.Text = msg;
    }

    private async void Loading_OnLoaded(object sender, RoutedEventArgs e)
    {
        // The short delay lets the control finish loading before focus moves on to its next
        // focusable element.
        await Task.Delay(100);
        MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
    }
}
