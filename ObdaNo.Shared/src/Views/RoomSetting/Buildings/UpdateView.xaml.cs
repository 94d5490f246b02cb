namespace ObdaNo.Shared.Views.RoomSetting.Buildings
{
    /// <summary>
    /// UpdateView.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateView : ObdaNo.Shared.Views.Base.ViewBase
    {
        public UpdateView()
        {
            InitializeComponent();
        }
    }
}
