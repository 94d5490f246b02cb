namespace ObdaNo.Shared.Views.RoomSetting.RoomInfos
{
    /// <summary>
    /// HotelGateInstallCardView.xaml 的交互逻辑
    /// </summary>
    public partial class HotelGateInstallCardView : ObdaNo.Shared.Views.Base.ViewBase
    {
        public HotelGateInstallCardView()
        {
            InitializeComponent();
        }
    }
}
