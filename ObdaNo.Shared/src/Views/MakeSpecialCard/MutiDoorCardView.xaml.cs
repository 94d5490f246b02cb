/*
 * Loads this view's XAML; its room-name key handler casts ViewModel straight to
 * MutiDoorCardViewModel, so ViewModel must be set to that type before keys arrive.
 */
using ObdaNo.Shared.ViewModels.MakeSpecialCard;

using System.Windows;
using System.Windows.Controls;

namespace ObdaNo.Shared.Views.MakeSpecialCard
{
    public partial class MutiDoorCardView : ObdaNo.Shared.Views.Base.UserControlViewBase
    {
        public MutiDoorCardView() => InitializeComponent();

        /// <summary>
        /// 房号输入框按键,交给视图模型的 RoomName_OnKeyDownCommand
        /// </summary>
        private void RoomName_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) => ((MutiDoorCardViewModel)ViewModel!).RoomName_OnKeyDownCommand.Execute(e);
    }
}
