/*
 * Code-behind for the RegCardReaderOld registration view, a UserControlViewBase whose constructor
 * only builds its XAML-defined layout.
 */
using ObdaNo.Shared.Views.Base;
using LockSDK.Service;
using System.Windows;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.SysManagement.RegCardReaders;

/// <summary>
/// RegCardReaderOldView.xaml 的交互逻辑
/// </summary>
public partial class RegCardReaderOldView : UserControlViewBase
{
    public RegCardReaderOldView()
    {
        InitializeComponent();
    }
}
