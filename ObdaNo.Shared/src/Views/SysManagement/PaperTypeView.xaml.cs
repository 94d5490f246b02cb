/*
 * Code-behind for the paper type list view, a UserControlViewBase whose constructor builds its
 * XAML layout.
 */
using ObdaNo.Shared.Views.Base;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.SysManagement;

/// <summary>
/// PaperTypeView.xaml 的交互逻辑
/// </summary>
public partial class PaperTypeView : UserControlViewBase
{
    public PaperTypeView()
    {
        InitializeComponent();
    }

}
