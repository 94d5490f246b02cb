using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Mains.ExpressCheckIns;

public partial class ExpressCheckInView : UserControlViewBase
{
    /// <summary>
    /// Layout and bindings are defined in the XAML; no code-behind logic.
    /// </summary>
    public ExpressCheckInView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// 房号回车: hands the key to the view model, which reads the room and selects it on the board.
    /// </summary>
    private void RoomName_OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        ((ViewModels.Mains.ExpressCheckIns.ExpressCheckInViewModel)DataContext).RoomName_OnKeyDownCommand.Execute(e);
    }
}
