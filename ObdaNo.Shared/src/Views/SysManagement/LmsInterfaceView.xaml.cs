/*
 * Code-behind for the LMS interface settings view, a UserControlViewBase that builds its XAML
 * layout.
 */
using ObdaNo.Shared.Views.Base;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.SysManagement;

/// <summary>
/// LmsInterfaceView.xaml 的交互逻辑
/// </summary>
public partial class LmsInterfaceView : UserControlViewBase
{
    public LmsInterfaceView()
    {
        InitializeComponent();
    }
    
}
