namespace Domain.Shared;

/// <summary>
/// 类型项（下拉框数据源等）：编码、名称、是否启用
/// </summary>
public class SysType
{
    public int TypeCode { get; set; }

    public string TypeName { get; set; }

    public bool Enabled { get; set; } = true;
}
