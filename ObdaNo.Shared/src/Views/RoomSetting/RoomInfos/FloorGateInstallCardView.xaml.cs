namespace ObdaNo.Shared.Views.RoomSetting.RoomInfos
{
    /// <summary>
    /// FloorGateInstallCardView.xaml 的交互逻辑
    /// </summary>
    public partial class FloorGateInstallCardView : ObdaNo.Shared.Views.Base.ViewBase
    {
        public FloorGateInstallCardView()
        {
            InitializeComponent();
        }
    }
}
