namespace Winform.Base.Shared.Helpers;

/// <summary>
/// 通用辅助类（ViewModelBase 以 using static 引入，目前没有被调用的成员）
/// </summary>
public static class CommonHelper
{
}
