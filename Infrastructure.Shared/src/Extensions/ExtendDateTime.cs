/*
 * Converts between DateTime, DateOnly and TimeOnly and produces a Unix-style seconds string.
 */
using System;

namespace Infrastructure.Shared.Extensions;
/// <summary>
/// DateTime擴展方法
/// </summary>
public static class ExtendDateTime
{
    /// <summary>
    /// 轉換成時間戳記
    /// </summary>
    public static string ToTimeStamp(this DateTime thisValue)
    {
        // The 1970 epoch is not converted to UTC, so the value's own clock is used;
        // Convert.ToInt64 rounds fractional seconds to the nearest whole, halves to even, so 1.5 s
        // gives "2".
        return Convert.ToInt64((thisValue - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
    }

    public static DateOnly ToDate(this DateTime thisValue)
    {
        return DateOnly.FromDateTime(thisValue);
    }

    public static TimeOnly ToTime(this DateTime thisValue)
    {
        return TimeOnly.FromDateTime(thisValue);
    }

    public static TimeOnly Time(this DateTime thisValue)
    {
        return TimeOnly.FromDateTime(thisValue);
    }

    public static DateTime Add(this DateTime thisValue, TimeOnly time)
    {
        return thisValue.Add(time.ToTimeSpan());
    }

    public static DateTime ToDateTime(this DateOnly thisValue)
    {
        return thisValue.ToDateTime(TimeOnly.MinValue);
    }

    public static DateTime ToDateTime(this TimeOnly thisValue)
    {
        // Uses the local current date, so the result depends on the day of the call.
        var dt = DateTime.Now.Date;
        return dt.Add(thisValue.ToTimeSpan());
    }
}
