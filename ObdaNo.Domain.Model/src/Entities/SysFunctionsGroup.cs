using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// 系统功能组 (table sysfunctionsgroup)
/// </summary>
public class SysFunctionsGroup : EntityBase
{
    public byte? GroupID { get; set; }

    public string GroupName { get; set; }

    public int? SortID { get; set; }
}
