/*
 * Code-behind for ImageSelectorView, whose constructor does nothing but load the content declared
 * in its XAML.
 */
using System.Windows;
using ObdaNo.Shared.ViewModels.Common;
using ObdaNo.Shared.Views.Base;
using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Shared.Views.Common;

/// <summary>
/// ImageSelectorView.xaml 的交互逻辑
/// </summary>
public partial class ImageSelectorView : ViewBase
{
    public ImageSelectorView()
    {
        // This must run before any named element from the markup is used.
        InitializeComponent();
    }
}
