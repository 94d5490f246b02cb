/*
 * Code-behind for a ViewBase hint window; its constructor only calls InitializeComponent, leaving
 * its content to the XAML.
 */
using ObdaNo.Shared.Views.Base;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.SysManagement.AuthorizationCards
{
    /// <summary>
    /// ReadAuthCardOKHintView.xaml 的交互逻辑
    /// </summary>
    public partial class ReadAuthCardOKHintView : ViewBase
    {
        public ReadAuthCardOKHintView()
        {
            InitializeComponent();
        }
    }
}
