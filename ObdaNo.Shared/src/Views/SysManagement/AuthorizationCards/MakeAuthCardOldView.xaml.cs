/*
 * Code-behind for a ViewBase window; its constructor only builds the paired XAML tree, and all
 * further behaviour lies in markup and bindings.
 */
using ObdaNo.Shared.ViewModels.SysManagement.AuthorizationCards;
using ObdaNo.Shared.Views.Base;
using System.Windows;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.SysManagement.AuthorizationCards
{
    /// <summary>
    /// MakeAuthCardOldView.xaml 的交互逻辑
    /// </summary>
    public partial class MakeAuthCardOldView : ViewBase
    {
        public MakeAuthCardOldView()
        {
            InitializeComponent();
        }
    }
}
