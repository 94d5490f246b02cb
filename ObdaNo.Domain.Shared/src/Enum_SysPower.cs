namespace ObdaNo.Domain.Shared;

/// <summary>
/// 系统功能编号 (SysFunctionsConsts)
/// </summary>
public enum Enum_SysPower
{
    修改楼层名称和视频URL = SysFunctionsConsts.楼层信息
}
