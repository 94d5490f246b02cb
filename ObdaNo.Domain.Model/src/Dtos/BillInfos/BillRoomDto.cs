/*
 * Describes one room on a bill as a grid row whose card counts, attached rooms and area fields
 * raise change notifications through the base class's SetProperty. Setting Area1Info or Area2Info
 * copies the chosen area's code into Area1 or Area2. AreaList builds a combined area string from
 * those two codes on every read. The remaining fields are plain auto-properties that raise no
 * notification.
 */
using ObdaNo.Domain.Model.Entities;
using Infrastructure.Shared.Extensions;

namespace ObdaNo.Domain.Model.Dtos.BillInfos;

public class BillRoomDto : DataGridDto
{
    public string? BillNo { get; set; }

    /// <summary>
    /// 是否预约指纹 如果是指纹制卡，需要查询档案指纹记录
    /// </summary>
    public bool IsPlanOrder { get; set; } = false;

    public string? BuildingCode { get; set; }

    public string? LayerCode { get; set; }

    public string? RoomCode { get; set; }

    public string? SubRoomCode { get; set; }

    public string? RoomName { get; set; }

    /// <summary>
    /// 房间号（含楼层）
    /// </summary>
    public string? LockNo { get; set; }

    public int? RoomTypeId { get; set; }

    public decimal? Price { get; set; }

    //入住时间
    public DateTime? InDate { get; set; }

    //离店时间
    public DateTime? PlanOutDate { get; set; }

    //实际离店时间
    public DateTime? RealOutDate { get; set; }

    //计价方式
    public int? CalcPriceType { get; set; }

    /// <summary>
    /// Backing fields like this one are written through SetProperty in the property setter;
    /// assigning the field directly would skip the notification.
    /// </summary>
    private int? _MakeCardCount;

    public int? MakeCardCount
    {
        get => _MakeCardCount;
        set => SetProperty(ref _MakeCardCount, value);
    }

    private int? _ReturnCardCount;

    public int? ReturnCardCount
    {
        get => _ReturnCardCount;
        set => SetProperty(ref _ReturnCardCount, value);
    }

    private int? _RemainCardCount;

    public int? RemainCardCount
    {
        get => _RemainCardCount;
        set => SetProperty(ref _RemainCardCount, value);
    }

    public int? CheckInWithOutCard { get; set; }

    public int? CheckOutWithOutCard { get; set; }

    public byte? Status { get; set; }

    private string? _ExtRooms;

    /// <summary>
    /// 附属房号（不带楼层）
    /// 多个用,隔开
    /// </summary>
    public string? ExtRooms
    {
        get => _ExtRooms;
        set => SetProperty(ref _ExtRooms, value);
    }

    /// <summary>
    /// 附属房号（含楼层）
    /// 多个用,隔开
    /// </summary>
    public string? ExtRoomsLockNoList { get; set; }

    private int? _Area1;

    public int? Area1
    {
        get => _Area1;
        set => SetProperty(ref _Area1, value);
    }

    private ObdaNo.Domain.Model.Entities.AreaInfo? _Area1Info;

    public ObdaNo.Domain.Model.Entities.AreaInfo? Area1Info
    {
        get => _Area1Info;
        set
        {
            // Area1 is updated only when SetProperty reports a change, and a null AreaInfo sets
            // Area1 to null. Setting Area1 directly leaves Area1Info as it was, so the two can
            // differ.
            if (SetProperty(ref _Area1Info, value))
                Area1 = value?.AreaCode;
        }
    }

    private int? _Area2;

    public int? Area2
    {
        get => _Area2;
        set => SetProperty(ref _Area2, value);
    }

    private ObdaNo.Domain.Model.Entities.AreaInfo? _Area2Info;

    public ObdaNo.Domain.Model.Entities.AreaInfo? Area2Info
    {
        get => _Area2Info;
        set
        {
            // Same rule as Area1Info: a changed Area2Info pushes its AreaCode, or null, into
            // Area2.
            if (SetProperty(ref _Area2Info, value))
                Area2 = value?.AreaCode;
        }
    }

    /// <summary>
    /// 区域组合
    /// </summary>
    public string? AreaList
    {
        get
        {
            // Each missing area stays "000", so two null areas give "000.000". A present area goes
            // through the PadLeft extension with width 3 and '0' before the two parts are joined
            // with a dot.
            string Str1 = "000", Str2 = "000";
            if (Area1.HasValue) Str1 = Area1.PadLeft(3, '0');
            if (Area2.HasValue) Str2 = Area2.PadLeft(3, '0');
            return Str1 + "." + Str2;
        }
    }

    //应用关联表码FIASControl_Floor

    public string? FloorList { get; set; }

    public string? Operator { get; set; }

    public string? Remark { get; set; }

    /// <summary>
    /// 自增ID
    /// </summary>
    public int? PMSLineId { get; set; }

    /// <summary>
    /// 微信提示用户码
    /// </summary>
    public string? WeChatCodeUrl { get; set; }

    public string? PhoneNumber { get; set; }

    public string? NewPhoneNumber { get; set; }

    public string? OpenPwd { get; set; }

    /// <summary>
    /// 钥匙类型 1-住客卡;2-员工卡
    /// </summary>
    public string? KeyType { get; set; }
}
