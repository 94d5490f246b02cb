/*
 * Code-behind for the employee access management view, a ViewBase whose constructor builds its
 * XAML layout.
 */
using ObdaNo.Shared.Views.Base;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.SysManagement.Employees;

/// <summary>
/// AccessManageView.xaml 的交互逻辑
/// </summary>
public partial class AccessManageView : ViewBase
{
    public AccessManageView()
    {
        InitializeComponent();
    }
}
