namespace Domain.Model.Entities;

/// <summary>
/// Tenant keeps its own CreatedAt and UpdatedAt alongside the CreateTime and UpdateTime it inherits
/// from EntityBase. Both pairs are independent nullable values, and nothing here keeps them in
/// step.
/// </summary>
public class Tenant : EntityBase
{
    /// <summary>
    /// 租户编码
    /// </summary>
    public string? TenantCode { get; set; }

    /// <summary>
    /// 租户名称
    /// </summary>
    public string? TenantName { get; set; }

    /// <summary>
    /// 联系邮箱
    /// </summary>
    public string? ContactEmail { get; set; }

    /// <summary>
    /// 电话号码
    /// </summary>
    public string PhoneNumber { get; set; }

    /// <summary>
    /// 地址
    /// </summary>
    public string Address { get; set; }

    /// <summary>
    /// 客户端授权码,代替客户端各个设备的身份识别的方式
    /// </summary>
    public string AuthorKey { get; set; }

    /// <summary>
    /// 是否启用同步
    /// </summary>
    public bool? IsSyncEnable { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime? CreatedAt { get; set; }

    /// <summary>
    /// 最后一次中心服务器发生的时间
    /// </summary>
    public DateTime? UpdatedAt { get; set; }
}
