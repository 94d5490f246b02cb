using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// 开门记录
/// </summary>
public class OpenLockRecord : EntityBase
{
    public int? AutoCode { get; set; }

    public string LockNo { get; set; }

    public string BuildingNo { get; set; }

    public string CardCode { get; set; }

    public string UserName { get; set; }

    /// <summary>
    /// 开门方式 (OpenLockTypeEnum value as text)
    /// </summary>
    public string OpenLockType { get; set; }

    public DateTime? OpenLockTime { get; set; }
}
