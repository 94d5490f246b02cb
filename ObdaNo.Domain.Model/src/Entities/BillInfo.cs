using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// Booking header. Rooms hang off it by BillNo in BillRooms.
/// </summary>
public class BillInfo : EntityBase
{
    public string BillNo { get; set; }

    /// <summary>
    /// 状态:0 入住， <see cref="BillState.CheckIn"/>
    ///      1 预订， <see cref="BillState.Reserve"/>
    ///      2 退房  <see cref="BillState.CheckOut"/> 
    /// </summary>
    public byte? BillState { get; set; }

    /// <summary>
    /// 单据类别:0 真单，1 虚单
    /// </summary>
    public int? BillType { get; set; }

    /// <summary>
    /// True only when BillState is exactly 3. Null gives false.
    /// </summary>
    public bool IsPlan()
    {
        return BillState == 3;
    }

    /// <summary>
    /// 状态日期
    /// </summary>
    public int? BillDate { get; set; }

    /// <summary>
    /// 入住方式：保留未用
    /// </summary>
    public string CheckInTypeCode { get; set; }

    /// <summary>
    /// 客户编号， 补时两历史数据， 不知怎么来的。
    /// </summary>
    public string GuestNo { get; set; }

    /// <summary>
    /// 客户姓名
    /// </summary>
    public string GuestName { get; set; }

    /// <summary>
    /// 证件类型
    /// </summary>
    public string IDType { get; set; }

    /// <summary>
    /// 证件号码
    /// </summary>
    public string IDCode { get; set; }

    /// <summary>
    /// 注册日（移到客人）
    /// </summary>
    [Obsolete]
    public DateTime? InDate { get; set; }

    /// <summary>
    /// 预计退房日（移到客人）
    /// </summary>
    [Obsolete]
    public DateTime? PlanOutDate { get; set; }

    /// <summary>
    /// 实际退房日（移到客人）
    /// </summary>
    [Obsolete]
    public DateTime? RealOutDate { get; set; }

    /// <summary>
    /// 房价计算方式（移到客人）
    /// 0,正常房价
    /// 1,优惠房价
    /// 2,自定义房价
    /// 3,免房费 (或者钟点房)
    /// </summary>
    [Obsolete]
    public int? CalcPriceType { get; set; }

    /// <summary>
    /// 状态码
    /// </summary>
    public byte? Status => BillState;

    /// <summary>
    /// 是否锁房，1是，0否
    /// </summary>
    public bool? Locked { get; set; }

    /// <summary>
    /// 锁房时间
    /// </summary>
    public DateTime? LockTime { get; set; }

    /// <summary>
    /// 锁房的机器IP
    /// </summary>
    public string LockHost { get; set; }

    /// <summary>
    /// 锁房的用户名
    /// </summary>
    public string LockUserName { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }

    /// <summary>
    /// 操作员(登录人）
    /// </summary>
    public string Operator { get; set; }
}
