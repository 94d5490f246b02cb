/*
 * Code-behind for ConsumeHistoryView, derived from UserControlViewBase; the constructor loads the
 * XAML markup and adds nothing else.
 */
using System.Windows.Controls;
using ObdaNo.Shared.ViewModels.ConsumeService;
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.ConsumeService;
/// <summary>
/// ConsumeHistoryView.xaml 的交互逻辑
/// </summary>
public partial class ConsumeHistoryView : UserControlViewBase
{
    public ConsumeHistoryView()
    {
        InitializeComponent();
    }
}
