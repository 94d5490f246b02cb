namespace ObdaNo.Shared.Views.RoomSetting.Buildings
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
