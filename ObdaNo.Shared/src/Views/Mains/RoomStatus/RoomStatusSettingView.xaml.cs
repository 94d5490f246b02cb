/*
 * Code-behind whose constructor only loads this view's XAML-defined layout.
 */
using ObdaNo.Shared.Views.Base;

namespace ObdaNo.Shared.Views.Mains.RoomStatus;

public partial class RoomStatusSettingView
{
    public RoomStatusSettingView()
    {
        InitializeComponent();
    }
}
