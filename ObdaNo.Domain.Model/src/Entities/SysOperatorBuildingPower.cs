using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// 操作员的楼栋权限
/// </summary>
public class SysOperatorBuildingPower : EntityBase
{
    public string OperatorID { get; set; }

    /// <summary>
    /// One row per operator and building; several buildings take several rows.
    /// </summary>
    public string BuildingCode { get; set; }
}
