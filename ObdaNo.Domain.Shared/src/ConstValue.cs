namespace ObdaNo.Domain.Shared;

/// <summary>
/// 房态常量
/// </summary>
public static class ConstValue
{
    /// <summary>
    /// 房态菜单的功能编号 (SysFunctionsConsts)
    /// </summary>
    public enum PowerEnum
    {
        入住 = SysFunctionsConsts.入住发卡,
        无卡退房 = SysFunctionsConsts.无卡退房,
        更换房间 = SysFunctionsConsts.更换客房,
        退房 = SysFunctionsConsts.退房_回收卡片,
        将房间变为维修状态 = SysFunctionsConsts.更改房态,
        补卡 = SysFunctionsConsts.补卡,
        续住 = SysFunctionsConsts.加房,
        入住记录 = SysFunctionsConsts.查看历史单据
    }

    /// <summary>
    /// 房间状态 (RoomInfo.StatusCode)
    /// </summary>
    public enum RoomSatusEnum : byte
    {
        空净 = 0,
        入住 = 1,
        维修 = 2,
        空脏 = 3,
        预约保留 = 4,
        预约当天 = 5,
        预约超时 = 6
    }
}
