/*
 * Code-behind for QuickHelpView that just loads its XAML markup.
 */
using System.Windows;
using ObdaNo.Shared.ViewModels.Help;
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Help;

public partial class QuickHelpView : ViewBase
{
    public QuickHelpView()
    {
        InitializeComponent();
    }
}
