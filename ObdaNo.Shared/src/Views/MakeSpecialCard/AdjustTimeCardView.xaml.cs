namespace ObdaNo.Shared.Views.MakeSpecialCard
{
    /// <summary>
    /// 校时卡
    /// </summary>
    public partial class AdjustTimeCardView : ObdaNo.Shared.Views.Base.UserControlViewBase
    {
        public AdjustTimeCardView() => InitializeComponent();
    }
}
