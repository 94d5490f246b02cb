namespace ObdaNo.Domain.Shared;

/// <summary>
///     月的第几周 (夏令时), 1-based like WeekDays
/// </summary>
public enum MonthWeekEnum
{
    First = 1,
    Second = 2,
    Third = 3,
    Fouth = 4,
    Last = 5
}
