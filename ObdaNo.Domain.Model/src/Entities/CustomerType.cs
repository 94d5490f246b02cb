using Domain.Model.Entities;
using Infrastructure.Shared.Extensions;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// Guest type. The two built-in codes cannot be removed.
/// </summary>
public class CustomerType : EntityBase
{
    /// <summary>
    /// 客人类型
    /// </summary>
    public string TypeCode { get; set; }

    /// <summary>
    /// 类型描述
    /// </summary>
    public string TypeName { get; set; }

    /// <summary>
    /// 是否启用
    /// 如果启用，1是，0否.
    /// 如果不启用，如客人类型被使用，就不能删除。
    /// </summary>
    public bool? Enabled { get; set; }

    /// <summary>
    /// 房价计算类型：0-整天， 1-钟点房
    /// </summary>
    public int? CalcPriceType { get; set; }

    /// <summary>
    /// 01 ~ 23
    /// </summary>
    public TimeOnly? StartTime { get; set; }

    /// <summary>
    /// 01 ~ 12
    /// </summary>
    public TimeOnly? EndTime { get; set; }

    /// <summary>
    /// 24-hour format. Null gives null.
    /// </summary>
    public string EndTimeString => EndTime?.ToString("HH:mm");

    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }

    /// <summary>
    /// Individual_Guest 散客
    /// Group_Guest 团客
    /// </summary>
    public bool IsBuildInType()
    {
        // Exact, case-sensitive match: "individual_guest" is not built-in.
        return TypeCode switch
        {
            "Individual_Guest" or "Group_Guest" => true,
            _ => false,
        };
    }
}
