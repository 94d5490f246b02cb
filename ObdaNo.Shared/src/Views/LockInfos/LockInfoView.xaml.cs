/*
 * Code-behind for LockInfoView, a UserControlViewBase that only loads its XAML markup.
 */
using System.Windows.Controls;
using ObdaNo.Shared.Views.Base;
using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Shared.Views.LockInfos;

public partial class LockInfoView : UserControlViewBase
{
    public LockInfoView()
    {
        InitializeComponent();
    }
}
