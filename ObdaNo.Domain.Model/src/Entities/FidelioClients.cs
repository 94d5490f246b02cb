using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// Address of a link to a hotel management system.
/// </summary>
public class FidelioClients : EntityBase
{
    /// <summary>
    /// IP地址
    /// </summary>
    public string Ip { get; set; }

    /// <summary>
    /// 端口
    /// </summary>
    public int Port { get; set; }

    /// <summary>
    /// 状态
    /// </summary>
    public byte? State { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }

}
