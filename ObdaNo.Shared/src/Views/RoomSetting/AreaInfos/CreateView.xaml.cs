namespace ObdaNo.Shared.Views.RoomSetting.AreaInfos
{
    /// <summary>
    /// CreateView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateView : ObdaNo.Shared.Views.Base.ViewBase
    {
        public CreateView()
        {
            InitializeComponent();
        }
    }
}
