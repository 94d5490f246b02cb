using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// Key encoder endpoint for that link.
/// </summary>
public class FidelioKeyCoders : EntityBase
{
    /// <summary>
    /// IP地址
    /// </summary>
    public string Ip { get; set; }

    /// <summary>
    /// 端口
    /// </summary>
    public int? Port { get; set; }

    /// <summary>
    /// 状态
    /// </summary>
    public byte? State { get; set; }

    /// <summary>
    /// 通讯密码
    /// </summary>
    public string CommPswd { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }

}
