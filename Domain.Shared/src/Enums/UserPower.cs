namespace Domain.Shared.Enums;

/// <summary>
/// 操作权限编号 (同 ObdaNo.Domain.Shared.SysFunctionsConsts)
/// </summary>
public enum UserPower
{
    /// <summary>
    /// 入网卡
    /// </summary>
    制批请入网卡 = 76,

    /// <summary>
    /// 退网卡
    /// </summary>
    制批请出网卡 = 77,
}
