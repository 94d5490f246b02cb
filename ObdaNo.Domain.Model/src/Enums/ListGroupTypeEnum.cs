namespace ObdaNo.Domain.Model.Enums;

/// <summary>
/// 系统变量分组 (SysVarDefine.GroupID)
/// </summary>
public enum ListGroupTypeEnum
{
    /// <summary>
    /// 系统
    /// </summary>
    System
}
