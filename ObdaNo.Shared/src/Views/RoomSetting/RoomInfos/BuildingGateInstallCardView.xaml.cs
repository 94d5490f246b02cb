namespace ObdaNo.Shared.Views.RoomSetting.RoomInfos
{
    /// <summary>
    /// BuildingGateInstallCardView.xaml 的交互逻辑
    /// </summary>
    public partial class BuildingGateInstallCardView : ObdaNo.Shared.Views.Base.ViewBase
    {
        public BuildingGateInstallCardView()
        {
            InitializeComponent();
        }
    }
}
