using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// 证件类型
/// </summary>
public class PaperType : EntityBase
{
    public string TypeCode { get; set; }

    public string TypeName { get; set; }

    public string Remark { get; set; }
}
