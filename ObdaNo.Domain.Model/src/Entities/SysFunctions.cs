using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// 系统功能 (table sysfunctions; Id = FuncID)
/// </summary>
public class SysFunctions : EntityBase
{
    public int FuncID { get; set; }

    public string FuncName { get; set; }

    public bool? Enabled { get; set; }

    public byte? GroupID { get; set; }

    public int? SortID { get; set; }
}
