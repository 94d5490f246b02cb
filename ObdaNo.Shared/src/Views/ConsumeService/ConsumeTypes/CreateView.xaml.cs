/*
 * Code-behind for the consume-type CreateView; constructing it loads the XAML markup, and no other
 * logic lives here.
 */
using System.Windows;
using ObdaNo.Shared.ViewModels.Common;
using ObdaNo.Shared.ViewModels.ConsumeService.ConsumeTypes;
using ObdaNo.Shared.Views.Base;
using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Shared.Views.ConsumeService.ConsumeTypes;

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
