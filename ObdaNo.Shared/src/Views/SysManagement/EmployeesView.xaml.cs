/*
 * Code-behind for the employees list view, a UserControlViewBase whose constructor builds its XAML
 * layout.
 */
using ObdaNo.Shared.Views.Base;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.SysManagement;

/// <summary>
/// EmployeesView.xaml 的交互逻辑
/// </summary>
public partial class EmployeesView : UserControlViewBase
{
    public EmployeesView()
    {
        InitializeComponent();
    }

}
