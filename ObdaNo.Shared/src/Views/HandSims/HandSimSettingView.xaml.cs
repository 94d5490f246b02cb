/*
 * Code-behind for HandSimSettingView, whose expression-bodied constructor does nothing but load
 * the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using ObdaNo.Shared.ViewModels.HandSims;
using ObdaNo.Shared.Views.Base;
using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Shared.Views.HandSims;

/// <summary>
/// HandSimSettingView.xaml 的交互逻辑
/// </summary>
public partial class HandSimSettingView : ViewBase
{
    public HandSimSettingView() => InitializeComponent();
}
