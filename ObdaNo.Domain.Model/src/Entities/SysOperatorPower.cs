using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// 操作员的功能权限 (FuncID of SysFunctions)
/// </summary>
public class SysOperatorPower : EntityBase
{
    public string OperatorID { get; set; }

    /// <summary>
    /// Numeric, unlike the string operator key; one row grants one function.
    /// </summary>
    public int FuncID { get; set; }
}
