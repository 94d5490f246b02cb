namespace ObdaNo.Shared.Views.RoomSetting.RoomInfos
{
    /// <summary>
    /// BatchCreateView.xaml 的交互逻辑
    /// </summary>
    public partial class BatchCreateView : ObdaNo.Shared.Views.Base.ViewBase
    {
        public BatchCreateView()
        {
            InitializeComponent();
        }
    }
}
