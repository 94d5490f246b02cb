using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// One floor of a building, keyed by the BuildingCode and LayerCode pair.
/// </summary>
public class BuildingLayer : EntityBase
{
    public string BuildingCode { get; set; }

    /// <summary>
    /// Unique only within its BuildingCode.
    /// </summary>
    public string LayerCode { get; set; }

    /// <summary>
    /// 层名
    /// </summary>
    public string LayerName { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }

    /// <summary>
    /// 生成安装卡
    /// </summary>
    public bool? IsMakeInstallCard { get; set; }

}
