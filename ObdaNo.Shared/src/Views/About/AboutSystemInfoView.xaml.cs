/*
 * Window view that adds one behaviour to its markup: double-clicking the framework description
 * element logs the runtime details from DotnetRuntimeHelper at Information level.
 */
using ObdaNo.Shared.Views.Base;
using Infrastructure.Shared.Helpers;
using Serilog;
using System.Windows.Input;

namespace ObdaNo.Shared.Views.About;

/// <summary>
/// AboutSystemInfoView.xaml 的交互逻辑
/// </summary>
public partial class AboutSystemInfoView : ViewBase
{
    public AboutSystemInfoView() : base()
    {
        InitializeComponent();
    }

    private void FrameworkDescription_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        Log.Information(DotnetRuntimeHelper.GetRuntimeInfo());
    }
}
