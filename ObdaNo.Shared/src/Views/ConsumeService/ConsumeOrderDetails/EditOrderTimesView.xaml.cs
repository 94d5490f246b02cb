/*
 * Code-behind for EditOrderTimesView, a ViewBase subclass; constructing it loads its XAML markup,
 * and no other logic lives here.
 */
using System.Windows;
using System.Windows.Controls;
using ObdaNo.Shared.ViewModels.Common;
using ObdaNo.Shared.ViewModels.ConsumeService.ConsumeOrderDetails;
using ObdaNo.Shared.Views.Base;
using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Shared.Views.ConsumeService.ConsumeOrderDetails;

/// <summary>
/// EditOrderTimesView.xaml 的交互逻辑
/// </summary>
public partial class EditOrderTimesView : ViewBase
{
    public EditOrderTimesView()
    {
        // The ViewBase constructor has already run by the time this line is reached.
        InitializeComponent();
    }
}
