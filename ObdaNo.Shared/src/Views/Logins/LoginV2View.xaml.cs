/*
 * Code-behind for the second login view, derived from ViewBase; the constructor loads its
 * XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Logins;

/// <summary>
/// LoginV2View.xaml 的交互逻辑
/// </summary>
public partial class LoginV2View : ViewBase
{
    public LoginV2View()
    {
        InitializeComponent();
    }
}
