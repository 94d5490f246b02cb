namespace ObdaNo.Shared.Views.RoomSetting.RoomInfos
{
    /// <summary>
    /// RoomInstallCardView.xaml 的交互逻辑
    /// </summary>
    public partial class RoomInstallCardView : ObdaNo.Shared.Views.Base.ViewBase
    {
        public RoomInstallCardView()
        {
            InitializeComponent();
        }
    }
}
