/*
 * Code-behind for the RegCardReaderNew registration view, a UserControlViewBase whose constructor
 * builds its XAML layout.
 */
using ObdaNo.Shared.Views.Base;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.SysManagement.RegCardReaders;

/// <summary>
/// RegCardReaderNewView.xaml 的交互逻辑
/// </summary>
public partial class RegCardReaderNewView : UserControlViewBase
{
    public RegCardReaderNewView()
    {
        InitializeComponent();
    }
}
