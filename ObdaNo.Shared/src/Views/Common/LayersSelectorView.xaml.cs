/*
 * Code-behind for LayersSelectorView; everything it shows is declared in the XAML markup, which
 * the constructor just loads.
 */
using System.Windows;
using System.Windows.Controls;
using ObdaNo.Shared.ViewModels.Common;
using ObdaNo.Shared.Views.Base;
using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Shared.Views.Common;

/// <summary>
/// LayersSelectorView.xaml 的交互逻辑
/// </summary>
public partial class LayersSelectorView : ViewBase
{
    public LayersSelectorView()
    {
        InitializeComponent();
    }
}
