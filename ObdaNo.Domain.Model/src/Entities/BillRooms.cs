using Domain.Model.Entities;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// One room line of a booking, joined to BillInfo by BillNo.
/// </summary>
public class BillRooms : EntityBase
{
    public string BillNo { get; set; }

    public string BuildingCode { get; set; }

    public string LayerCode { get; set; }

    public string RoomCode { get; set; }

    public string SubRoomCode { get; set; }

    /// <summary>
    /// 房号
    /// </summary>
    public string RoomName { get; set; }

    /// <summary>
    /// Nullable, so a room line can exist without a room type.
    /// </summary>
    public int? RoomTypeId { get; set; }

    /// <summary>
    /// 房价
    /// </summary>
    public decimal? Price { get; set; }

    /// <summary>
    /// 房价计算方式（移到客人）
    /// 0,正常房价
    /// 1,优惠房价
    /// 2,自定义房价
    /// 3,免房费 (或者钟点房)
    /// </summary>
    public int? CalcPriceType { get; set; }

    /// <summary>
    /// 注册日
    /// </summary>
    public DateTime? InDate { get; set; }

    /// <summary>
    /// 预计退房日
    /// </summary>
    public DateTime? PlanOutDate { get; set; }

    /// <summary>
    /// 实际退房日
    /// </summary>
    public DateTime? RealOutDate { get; set; }

    /// <summary>
    /// 入住方式：保留未用
    /// </summary>
    [Obsolete]
    public string CheckInTypeCode { get; set; }

    /// <summary>
    /// 制卡数 == number of cards created
    /// </summary>
    public int? MakeCardCount { get; set; }
    /// <summary>
    /// 退卡数 == number of cards received
    /// </summary>
    public int? ReturnCardCount { get; set; }

    /// <summary>
    /// 无卡办理入住的次数
    /// </summary>
    public int? CheckInWithOutCard { get; set; }

    /// <summary>
    /// 无卡办理退房的次数
    /// </summary>
    public int? CheckOutWithOutCard { get; set; }

    /// <summary>
    /// 状态:   <see cref="BillState"/>
    ///        0 入住
    ///        1 预订
    ///        2 退房
    ///        3 虚单
    ///        4 预览
    ///        5 编辑
    ///        6 自动退卡
    /// </summary>
    public byte? Status { get; set; }

    /// <summary>
    /// 额外加的房间编号
    /// </summary>
    public string ExtRooms { get; set; }

    /// <summary>
    /// 额外房间的锁号列表，用逗号分开
    /// </summary>
    public string ExtRoomsLockNoList { get; set; }

    /// <summary>
    /// 多卡区1
    /// </summary>
    public int? Area1 { get; set; }

    /// <summary>
    /// 多卡区2
    /// </summary>
    public int? Area2 { get; set; }

    /// <summary>
    /// 楼层权限结合，用逗号分开
    /// </summary>
    public string FloorList { get; set; }

    /// <summary>
    /// 操作员
    /// </summary>
    public string Operator { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }

    /// <summary>
    /// 与PMS相关的ID
    /// </summary>
    public int? PMSLineId { get; set; }

    /// <summary>
    /// Nullable strings, so none of these are required for a room line.
    /// </summary>
    public string WeChatCodeUrl { get; set; }

    public string PhoneNumber { get; set; }

    public string NewPhoneNumber { get; set; }

    public string OpenPwd { get; set; }

}
