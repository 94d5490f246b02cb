using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// Does not derive from EntityBase. It has its own Id of type short.
/// </summary>
public class JasonSenders
{
    public short Id { get; set; }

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
    /// 备注
    /// </summary>
    public string Remark { get; set; }

}
