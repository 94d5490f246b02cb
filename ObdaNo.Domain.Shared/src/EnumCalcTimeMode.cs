namespace ObdaNo.Domain.Shared;

/// <summary>
///     计时方式
/// </summary>
public enum EnumCalcTimeMode
{
    Day = 0,
    Hour = 1,
    Month = 2
}
