/*
 * Code-behind for a ViewBase window; its only logic is the constructor calling InitializeComponent
 * on the paired XAML.
 */
using ObdaNo.Shared.Views.Base;
using Serilog;
using System.Windows;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.SysManagement.CustomerTypes
{
    /// <summary>
    /// UpdateView.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateView : ViewBase
    {
        public UpdateView()
        {
            InitializeComponent();
        }
    }
}
