namespace ObdaNo.Domain.Shared;

/// <summary>
/// 单据类别 (BillInfo.BillType): 0 真单, 1 虚单(预登记)
/// </summary>
public enum BillType
{
    入住 = 0,
    预登记 = 1
}
