/*
 * Code-behind for DataManagerView that just loads its XAML markup.
 */
using System.Windows.Controls;
using ObdaNo.Shared.ViewModels.Common;
using ObdaNo.Shared.ViewModels.DataManager;
using ObdaNo.Shared.Views.Base;
using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Shared.Views.DataManager;

/// <summary>
/// DataManagerView.xaml 的交互逻辑
/// </summary>
public partial class DataManagerView : ViewBase
{
    /// <summary>
    /// The ViewBase parameterless constructor runs before InitializeComponent loads the markup.
    /// </summary>
    public DataManagerView() : base()
    {
        InitializeComponent();
    }
}
