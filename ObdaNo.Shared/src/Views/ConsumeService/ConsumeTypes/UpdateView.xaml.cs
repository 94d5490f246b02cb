/*
 * Code-behind for the consume-type UpdateView; its constructor loads the XAML markup and adds
 * nothing else.
 */
using System.Windows;
using ObdaNo.Shared.ViewModels.Common;
using ObdaNo.Shared.ViewModels.ConsumeService.ConsumeTypes;
using ObdaNo.Shared.Views.Base;
using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Shared.Views.ConsumeService.ConsumeTypes;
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
