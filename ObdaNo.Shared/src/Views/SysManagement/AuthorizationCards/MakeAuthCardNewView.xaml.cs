/*
 * Keeps the window's center fixed on screen whenever its rendered size changes, by shifting Top
 * and Left after the base handling runs.
 */
using Serilog;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ObdaNo.Shared.Views.SysManagement.AuthorizationCards
{
    /// <summary>
    /// MakeAuthCardNewView.xaml 的交互逻辑
    /// </summary>
    public partial class MakeAuthCardNewView : Base.ViewBase
    {
        public MakeAuthCardNewView()
        {
            InitializeComponent();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (sizeInfo.HeightChanged)
            {
                // Moving by half the change keeps the center still: growing from 300 to 400 high
                // moves Top by (300 - 400) / 2 = -50.
                base.Top += ((sizeInfo.PreviousSize.Height - sizeInfo.NewSize.Height) / 2);
            }
            if (sizeInfo.WidthChanged)
            {
                base.Left += ((sizeInfo.PreviousSize.Width - sizeInfo.NewSize.Width) / 2);
            }
        }
    }
}
