/*
 * Code-behind for ConsumeModifyView, a UserControlViewBase whose constructor only loads the markup
 * from its XAML file.
 */
using System.Windows;
using System.Windows.Controls;
using ObdaNo.Shared.ViewModels.ConsumeService;
using ObdaNo.Shared.Views.Base;
using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Shared.Views.ConsumeService;
public partial class ConsumeModifyView : UserControlViewBase
{
    public ConsumeModifyView()
    {
        InitializeComponent();
    }
}
