using ObdaNo.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.Mains.Logos;

/// <summary>
/// Logo视图模型
/// </summary>
public class LogoViewModel : UserControlViewModelBase
{
}
