/*
 * Code-behind for a XAML-defined host; the constructor only loads the markup through the generated
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace WinWpf.Shared.Views.Base
{
    /// <summary>
    /// UserControlHost.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlHost
    {
        public UserControlHost()
        {
            this.InitializeComponent();
        }
    }
}
