/*
 * Code-behind for the authorization card view, a UserControlViewBase whose constructor builds its
 * XAML-defined layout.
 */
using ObdaNo.Shared.Views.Base;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.SysManagement;

/// <summary>
/// AuthorizationCardView.xaml 的交互逻辑
/// </summary>
public partial class AuthorizationCardView : UserControlViewBase
{
    public AuthorizationCardView()
    {
        InitializeComponent();
    }
}
