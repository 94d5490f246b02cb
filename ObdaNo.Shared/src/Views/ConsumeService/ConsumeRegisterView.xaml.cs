/*
 * Code-behind for ConsumeRegisterView, whose constructor just loads the content declared in its
 * XAML file.
 */
using System.Windows.Controls;
using ObdaNo.Shared.ViewModels.ConsumeService;
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.ConsumeService;

/// <summary>
/// ConsumeRegisterView.xaml 的交互逻辑
/// </summary>
public partial class ConsumeRegisterView : UserControlViewBase
{
    public ConsumeRegisterView()
    {
        InitializeComponent();
    }
}
