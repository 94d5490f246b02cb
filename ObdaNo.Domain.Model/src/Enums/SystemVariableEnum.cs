namespace ObdaNo.Domain.Model.Enums;

/// <summary>
/// 系统变量名 (SysVarDefine.VarName, 分组 System)
/// </summary>
public enum SystemVariableEnum
{
    /// <summary>
    /// 公司名称
    /// </summary>
    CompanyName
}
