namespace ObdaNo.Shared.Views.RoomSetting.RoomInfos
{
    /// <summary>
    /// RoomBackupCardView.xaml 的交互逻辑
    /// </summary>
    public partial class RoomBackupCardView : ObdaNo.Shared.Views.Base.ViewBase
    {
        public RoomBackupCardView()
        {
            InitializeComponent();
        }
    }
}
