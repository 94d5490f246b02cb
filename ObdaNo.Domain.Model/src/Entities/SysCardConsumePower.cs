using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// 操作员的消费类别权限
/// </summary>
public class SysCardConsumePower : EntityBase
{
    public string OperatorID { get; set; }

    public byte TypeCode { get; set; }
}
