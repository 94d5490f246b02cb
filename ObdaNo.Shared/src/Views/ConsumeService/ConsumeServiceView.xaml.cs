/*
 * Code-behind for ConsumeServiceView that just loads its XAML markup.
 */
using System.Windows.Controls;
using ObdaNo.Shared.ViewModels.Common;
using ObdaNo.Shared.ViewModels.ConsumeService;
using ObdaNo.Shared.Views.Base;
using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Shared.Views.ConsumeService;

/// <summary>
/// ConsumeServiceView.xaml 的交互逻辑
/// </summary>
public partial class ConsumeServiceView : ViewBase
{
    /// <summary>
    /// The explicit base() call runs ViewBase's parameterless constructor first, exactly as an
    /// implicit call would.
    /// </summary>
    public ConsumeServiceView() : base()
    {
        InitializeComponent();
    }
}
