namespace ObdaNo.Domain.Shared;

/// <summary>
/// 功能编号 (SysFunctionsConsts)
/// </summary>
public enum PowerFuncID
{
    NormalCheckIn = SysFunctionsConsts.入住发卡,
    UseConsume = SysFunctionsConsts.入住登记增加计次消费
}
