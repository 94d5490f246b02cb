using ObdaNo.Domain.Shared;

namespace ObdaNo.Application;

// The services name the operator function ids (SysFunctions.FuncID) through these enums; each member stands for the
// SysFunctionsConsts id of that function.

/// <summary>
/// 系统功能编号 (Cnn = 功能 nn)
/// </summary>
public enum ESysFuncID
{
    C04 = SysFunctionsConsts.系统设置,
    C21 = SysFunctionsConsts.应急卡,
    C32 = SysFunctionsConsts.操作员报表,
    C33 = SysFunctionsConsts.查询无卡退房记录,
    C36 = SysFunctionsConsts.后备宾客卡,
    C52 = SysFunctionsConsts.消费类别定义,
    C54 = SysFunctionsConsts.楼层信息,
    C66 = SysFunctionsConsts.应退房报表,
    C68 = SysFunctionsConsts.身份,
    C69 = SysFunctionsConsts.学位,
    C70 = SysFunctionsConsts.学历,
    C71 = SysFunctionsConsts.省份,
    C73 = SysFunctionsConsts.系统语言管理,
    C74 = SysFunctionsConsts.民族,
}

/// <summary>
/// 菜单功能编号
/// </summary>
public enum MenuId
{
    房间类型管理 = SysFunctionsConsts.客房类别,
}

/// <summary>
/// 菜单功能编号
/// </summary>
public enum PermMenuEnums
{
    MenuBuilding = SysFunctionsConsts.楼栋信息,
}

/// <summary>
/// 模块功能编号
/// </summary>
public enum ModulePowerEnum
{
    BuildingLayer = SysFunctionsConsts.楼层信息,
}

/// <summary>
/// 功能编号
/// </summary>
public static class PowerCode
{
    public const int 证件类型 = SysFunctionsConsts.证件类型;
}

/// <summary>
/// 操作员功能编号 (计次消费)
/// </summary>
public enum OperatorFunctionEnum
{
    消费单 = SysFunctionsConsts.入住登记增加计次消费,
    消费明细 = SysFunctionsConsts.消费登记减少剩余次数,
}

/// <summary>
/// 卡类型 (ObdaNo.Domain.Shared.CardType 的 TypeCode)
/// </summary>
public enum CardTypes : byte
{
    Guest = 1,
}
