namespace ObdaNo.Shared.Views.RoomSetting.RoomInfos
{
    /// <summary>
    /// DownLoadHandSimeView.xaml 的交互逻辑
    /// </summary>
    public partial class DownLoadHandSimeView : ObdaNo.Shared.Views.Base.ViewBase
    {
        public DownLoadHandSimeView()
        {
            InitializeComponent();
        }
    }
}
