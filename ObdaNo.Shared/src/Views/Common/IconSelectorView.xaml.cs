/*
 * Code-behind pairing IconSelectorView with its XAML markup; it adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using ObdaNo.Shared.ViewModels.Common;
using ObdaNo.Shared.Views.Base;
using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Shared.Views.Common;

/// <summary>
/// IconSelectorView.xaml 的交互逻辑
/// </summary>
public partial class IconSelectorView : ViewBase
{
    public IconSelectorView()
    {
        // Builds the element tree declared in the XAML file.
        InitializeComponent();
    }
}
