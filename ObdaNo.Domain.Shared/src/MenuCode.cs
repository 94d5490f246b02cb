namespace ObdaNo.Domain.Shared;

/// <summary>
/// 功能编号 (SysFunctionsConsts 的客户端名称)
/// </summary>
public enum MenuCode
{
    已入住单关联房间 = SysFunctionsConsts.入住发卡,
    充值 = SysFunctionsConsts.入住登记增加计次消费
}
