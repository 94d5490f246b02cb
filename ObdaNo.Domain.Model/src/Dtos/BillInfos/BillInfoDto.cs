/*
 * Holds one guest bill as a flat set of values: guest identity, room location codes, stay dates,
 * pricing, card counts, area codes and contact details. It has no logic of its own, so any rule
 * between fields is kept by whoever fills it, such as dates or card counts agreeing.
 */
using ObdaNo.Domain.Model.Dtos.CardStates;
using ObdaNo.Domain.Shared;

namespace ObdaNo.Domain.Model.Dtos.BillInfos;

public class BillInfoDto
{
    public string? BillNo { get; set; }

    public byte? BillState { get; set; }

    //1入住 2预约指纹
    public int? BillType { get; set; }

    //登记类型
    public string? CheckInTypeCode { get; set; }

    public string? GuestNo { get; set; }
    //客户姓名
    public string? GuestName { get; set; }

    //证件类型
    public string? IDType { get; set; }

    //证件号
    public string? IDCode { get; set; }

    public string? BuildingCode { get; set; }

    public string? LayerCode { get; set; }

    public string? RoomCode { get; set; }

    public string? SubRoomCode { get; set; }

    public string? RoomName { get; set; }

    //房间类型
    public int? RoomTypeId { get; set; }

    /// <summary>
    /// Price is a nullable decimal, so an unset price and a price of zero stay distinct.
    /// </summary>
    public decimal? Price { get; set; }

    //入住时间
    public DateTime? InDate { get; set; }

    //离店时间
    public DateTime? PlanOutDate { get; set; }

    //实际离店时间
    public DateTime? RealOutDate { get; set; }

    //计价方式
    public int? CalcPriceType { get; set; }

    public int? MakeCardCount { get; set; }

    public int? ReturnCardCount { get; set; }

    public int? CheckInWithOutCard { get; set; }

    public int? CheckOutWithOutCard { get; set; }

    /// <summary>
    /// Status is a separate field from BillState; both are nullable bytes and neither is checked
    /// here.
    /// </summary>
    public byte? Status { get; set; }

    /// <summary>
    /// Area1 and Area2 are raw area codes; BillRoomDto carries the same pair, together with linked
    /// AreaInfo objects that set them.
    /// </summary>
    public int? Area1 { get; set; }

    public int? Area2 { get; set; }

    public string? Remark { get; set; }

    public string? Operator { get; set; }

    /// <summary>
    /// 串房附属房 3或4如果只有3房，则这里是北3房。
    /// </summary>
    public string? ExtRooms { get; set; }

    /// <summary>
    /// 串房楼层 展示多层
    /// </summary>
    public string? FloorList { get; set; }

    /// <summary>
    /// 自增ID
    /// </summary>
    public int? PMSLineId { get; set; }

    /// <summary>
    /// 微信提示用户码
    /// </summary>
    public string? WeChatCodeUrl { get; set; }

    public string PhoneNumber { get; set; }

    public string OpenPwd { get; set; }

    public string? NewPhoneNumber { get; set; }
    //剩余入住天数
    public int RemainingDays { get; set; }
}
