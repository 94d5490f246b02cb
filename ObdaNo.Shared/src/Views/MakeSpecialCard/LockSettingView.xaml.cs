/*
 * Code-behind whose only work is loading the XAML markup for this view through
 * InitializeComponent, with nothing else.
 */
using ObdaNo.Shared.ViewModels.MakeSpecialCard;

using System.Windows;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.MakeSpecialCard
{
    /// <summary>
    /// 设置锁参数界面
    /// </summary>
    public partial class LockSettingView : ObdaNo.Shared.Views.Base.UserControlViewBase
    {
        public LockSettingView() => InitializeComponent();
    }
}
