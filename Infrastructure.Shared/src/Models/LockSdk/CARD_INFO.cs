using System.Runtime.InteropServices;

namespace Infrastructure.Shared.Models;

/// <summary>
/// 卡片信息 (LS_GetCardInformation 填写)
/// 日期为 "yyyy-MM-dd HH:mm:ss" 文本, 时段为 "HH:mm:ss" 文本
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct CARD_INFO
{
    /// <summary>
    /// 卡类型编码
    /// </summary>
    public int CardType;

    /// <summary>
    /// 卡号
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
    public string CardNo;

    /// <summary>
    /// 写卡次数 (每写一次加一)
    /// </summary>
    public int iRefreshCnt;

    /// <summary>
    /// 楼栋列表 (以 . 分隔)
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string BuildingList;

    /// <summary>
    /// 楼层列表
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string FloorList;

    /// <summary>
    /// 扩展楼层列表
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string FloorListExtended;

    /// <summary>
    /// 房间列表 (门锁号, 以空格分隔)
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4096)]
    public string RoomList;

    /// <summary>
    /// 区域列表 (以 . 分隔)
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string cAreaList;

    /// <summary>
    /// 启用日期
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
    public string SDateTime;

    /// <summary>
    /// 终止日期
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
    public string EDateTime;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
    public string StartTime1;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
    public string EndTime1;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
    public string StartTime2;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
    public string EndTime2;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
    public string StartTime3;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
    public string EndTime3;

    /// <summary>
    /// 卡标志位
    /// </summary>
    public int iCardFlags;

    /// <summary>
    /// 替换号
    /// </summary>
    public int ReplaceNo;

    /// <summary>
    /// 持卡人
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string UserName;

    /// <summary>
    /// 加密方式 (bit0 新加密, bit31 57回写卡)
    /// </summary>
    public uint iCardEncryptMode;

    /// <summary>
    /// 禁止卡类型 (>=128 表示仅允许)
    /// </summary>
    public int iForbidCardType;

    /// <summary>
    /// 禁止日期
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
    public string cForbidDateTime;

    /// <summary>
    /// 授权卡客户编号
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
    public string ClientCardClientNo;

    /// <summary>
    /// 挂失卡号
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
    public string LostCardNo;

    /// <summary>
    /// 夏令时开始
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string cSummerTimeStart;

    /// <summary>
    /// 夏令时结束
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string cSummerTimeEnd;

    /// <summary>
    /// M1 新扇区号
    /// </summary>
    public int MF1NewSecotr;
}
