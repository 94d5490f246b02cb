using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// A building. BuildingCode is the key that rooms and layers refer to.
/// </summary>
public class Building : EntityBase
{
    public string BuildingCode { get; set; }

    public string BuildingName { get; set; }

    /// <summary>
    /// 楼层数
    /// </summary>
    public short? LayQuantity { get; set; }

    /// <summary>
    /// 替换卡代号
    /// </summary>
    public string BuildingReplaceNo { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }

    /// <summary>
    /// 生成安装卡
    /// </summary>
    public bool? IsMakeInstallCard { get; set; }

}
