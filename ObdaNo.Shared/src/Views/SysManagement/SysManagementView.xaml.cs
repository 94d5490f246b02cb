/*
 * Code-behind for the system management view, a ViewBase whose constructor builds its XAML layout.
 */
using ObdaNo.Shared.Views.Base;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.SysManagement;

/// <summary>
/// SysManagementView.xaml 的交互逻辑
/// </summary>
public partial class SysManagementView : ViewBase
{
    public SysManagementView()
    {
        InitializeComponent();
    }
}
