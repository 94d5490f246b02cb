/*
 * Code-behind for the system settings view, a UserControlViewBase whose constructor builds its
 * XAML layout.
 */
using ObdaNo.Shared.Views.Base;
using System.Windows;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.SysManagement;

/// <summary>
/// SystemSetView.xaml 的交互逻辑
/// </summary>
public partial class SystemSetView : UserControlViewBase
{
    public SystemSetView()
    {
        InitializeComponent();
    }
}
