using System.Runtime.InteropServices;

namespace Infrastructure.Shared.Models;

/// <summary>
/// 时间结构 (PF_utc_Second2tm / PF_Time_tm2String)
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct tm
{
    public int tm_sec;
    public int tm_min;
    public int tm_hour;
    public int tm_mday;
    /// <summary>
    /// 月 (0-11)
    /// </summary>
    public int tm_mon;
    /// <summary>
    /// 年 (自 1900)
    /// </summary>
    public int tm_year;
    public int tm_wday;
    public int tm_yday;
    public int tm_isdst;
}
