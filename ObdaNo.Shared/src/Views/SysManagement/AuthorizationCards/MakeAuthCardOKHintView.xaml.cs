/*
 * Code-behind for a ViewBase hint window; the constructor only calls InitializeComponent, so
 * content and behaviour are defined in XAML.
 */
using ObdaNo.Shared.Views.Base;
using System.Windows;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.SysManagement.AuthorizationCards
{
    /// <summary>
    /// MakeAuthCardOKHintView.xaml 的交互逻辑
    /// </summary>
    public partial class MakeAuthCardOKHintView : ViewBase
    {
        public MakeAuthCardOKHintView()
        {
            InitializeComponent();
        }
    }
}
