namespace ObdaNo.Shared.Views.RoomSetting.RoomInfos
{
    /// <summary>
    /// CopyLayerView.xaml 的交互逻辑
    /// </summary>
    public partial class CopyLayerView : ObdaNo.Shared.Views.Base.ViewBase
    {
        public CopyLayerView()
        {
            InitializeComponent();
        }
    }
}
