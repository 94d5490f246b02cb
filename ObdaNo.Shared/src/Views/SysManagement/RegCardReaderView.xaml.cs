/*
 * Code-behind for the card reader registration view, a UserControlViewBase that builds its XAML
 * layout.
 */
using ObdaNo.Shared.Views.Base;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.SysManagement;

/// <summary>
/// RegCardReaderView.xaml 的交互逻辑
/// </summary>
public partial class RegCardReaderView : UserControlViewBase
{
    public RegCardReaderView()
    {
        InitializeComponent();
    }
}
