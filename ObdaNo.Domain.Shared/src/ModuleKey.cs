namespace ObdaNo.Domain.Shared;

/// <summary>
/// 模块权限编号 (SysFunctionsConsts 的客户端名称)
/// </summary>
public enum ModuleKey
{
    MasterCard = SysFunctionsConsts.总卡
}
