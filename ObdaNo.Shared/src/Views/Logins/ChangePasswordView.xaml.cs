/*
 * Code-behind for the password-change view, derived from ViewBase; the constructor loads the
 * XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Logins;

/// <summary>
/// ChangePasswordView.xaml 的交互逻辑
/// </summary>
public partial class ChangePasswordView : ViewBase
{
    public ChangePasswordView()
    {
        InitializeComponent();
    }
}
