/*
 * Code-behind for a ViewBase window that only loads its paired XAML in the constructor; input
 * handling and any checking come from the markup and its bindings.
 */
using ObdaNo.Shared.ViewModels.SysManagement.AuthorizationCards;
using ObdaNo.Shared.Views.Base;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.SysManagement.AuthorizationCards
{
    /// <summary>
    /// InputCheckCodeView.xaml 的交互逻辑
    /// </summary>
    public partial class InputCheckCodeView : ViewBase
    {
        public InputCheckCodeView()
        {
            InitializeComponent();
        }
    }
}
