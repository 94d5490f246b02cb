namespace ObdaNo.Shared.Views.RoomSetting.RoomInfos
{
    /// <summary>
    /// BatchUpdateView.xaml 的交互逻辑
    /// </summary>
    public partial class BatchUpdateView : ObdaNo.Shared.Views.Base.ViewBase
    {
        public BatchUpdateView()
        {
            InitializeComponent();
        }
    }
}
