/*
 * Code-behind for ConsumeTypeView, a UserControlViewBase whose constructor only loads the markup
 * from its XAML file.
 */
using System.Windows.Controls;
using ObdaNo.Shared.ViewModels.ConsumeService;
using ObdaNo.Shared.Views.Base;
using ObdaNo.Domain.Model;

namespace ObdaNo.Shared.Views.ConsumeService;

/// <summary>
/// ConsumeTypeView.xaml 的交互逻辑
/// </summary>
public partial class ConsumeTypeView : UserControlViewBase
{
    public ConsumeTypeView()
    {
        InitializeComponent();
    }
}
