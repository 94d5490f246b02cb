/*
 * Code-behind for the employee create view, a ViewBase that builds its XAML layout.
 */
using ObdaNo.Shared.Views.Base;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.SysManagement.Employees;

/// <summary>
/// CreateView.xaml 的交互逻辑
/// </summary>
public partial class CreateView : ViewBase
{
    public CreateView()
    {
        InitializeComponent();
    }
}
