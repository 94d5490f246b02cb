/*
 * Window that ViewBase opens when F2 is pressed; its code-behind only loads its XAML markup.
 */
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Common;

/// <summary>
/// SystemStyleSettingView.xaml 的交互逻辑
/// </summary>
public partial class SystemStyleSettingView : ViewBase
{
    public SystemStyleSettingView() : base()
    {
        InitializeComponent();
    }
}
