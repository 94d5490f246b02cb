using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// 系统变量: one value per GroupID/VarName
/// </summary>
public class SysVarDefine : EntityBase
{
    public string GroupID { get; set; }

    public string VarName { get; set; }

    public string VarValue { get; set; }

    public string Remark { get; set; }

    /// <summary>
    /// "GroupID_VarName", e.g. "System_CompanyName"
    /// </summary>
    public string Key() => $"{GroupID}_{VarName}";
}
