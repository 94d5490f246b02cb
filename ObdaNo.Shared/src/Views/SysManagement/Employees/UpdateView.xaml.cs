/*
 * Code-behind for the employee update view, a ViewBase that builds its XAML layout.
 */
using ObdaNo.Shared.Views.Base;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.SysManagement.Employees;

/// <summary>
/// UpdateView.xaml 的交互逻辑
/// </summary>
public partial class UpdateView : ViewBase
{
    public UpdateView()
    {
        InitializeComponent();
    }
}
