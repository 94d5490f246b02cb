/*
 * Code-behind for the first login view, derived from ViewBase; the constructor loads its
 * XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Logins;

/// <summary>
/// LoginV1View.xaml 的交互逻辑
/// </summary>
public partial class LoginV1View : ViewBase
{
    public LoginV1View()
    {
        InitializeComponent();
    }
}
