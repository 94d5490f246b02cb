using ObdaNo.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.DataManager;

/// <summary>
/// 云端备份视图模型
/// </summary>
public partial class CloudBackupViewModel : UserControlViewModelBase
{
}
