/*
 * Card user record holding personal, department and ID details, plus stay data: start and end
 * times, a leave flag and the real leave time, room name, card issue time, two area rights and a
 * double-lock flag.
 */
using Domain.Model.Entities;
using System.Text.Json.Serialization;

namespace ObdaNo.Domain.Model.Entities;

public class CardUsersInfo : EntityBase
{
    public string UserID { get; set; }

    /// <summary>
    /// A plain bool, so it always holds one of two values; this class does not say which value
    /// stands for which sex.
    /// </summary>
    public bool Sex { get; set; }

    public string UserName { get; set; }

    public string PositionName { get; set; }

    public string Grade { get; set; }

    public string Contact { get; set; }

    public string Nation { get; set; }

    public int? DeptID { get; set; }

    /// <summary>
    /// DeptName is stored on this record next to DeptID, so setting one here does not change the
    /// other.
    /// </summary>
    public string DeptName { get; set; }

    public string IDType { get; set; }

    public string IDCode { get; set; }

    /// <summary>
    /// Nullable, so null is a third value next to true and false.
    /// </summary>
    public bool? IssuedCard { get; set; }

    /// <summary>
    /// 入住时间，与modify.AccessDate合并
    /// </summary>
    public DateTime? StartTime { get; set; }


    /// <summary>
    /// 离店时间，与modify.TimeLimit合并
    /// </summary>
    public DateTime? EndTime { get; set; }

    /// <summary>
    /// 是否离开了，0在店，1离店
    /// </summary>
    public bool? Leaved { get; set; }

    /// <summary>
    /// 房间号
    /// </summary>
    public string RoomName { get; set; }

    public string Remark { get; set; }

    /// <summary>
    /// Kept apart from EndTime, so the planned end and the real leave time can both be held.
    /// </summary>
    public DateTime? RealLeavedTime { get; set; }

    /// <summary>
    /// 是否一次性授权， 1是，0否
    /// </summary>
    public bool? UseOnceOnly { get; set; }

    /// <summary>
    /// 发卡时间
    /// </summary>
    public DateTime? IssueCardTime { get; set; }

    /// <summary>
    /// 区域权限1
    /// </summary>
    public int? Area1 { get; set; }

    /// <summary>
    /// 区域权限2
    /// </summary>
    public int? Area2 { get; set; }

    /// <summary>
    /// 是否双确认
    /// </summary>
    public bool? OpenDoubleLock { get; set; }

}
