using System;

namespace ObdaNo.Domain.Model.Dtos.CardStates
{
    /// <summary>
    /// 卡片信息模型
    /// </summary>
    public class CardInfoDto
    {
        /// <summary>
        /// 卡片编号
        /// </summary>
        public string? CardCode { get; set; }

        /// <summary>
        /// 最新的发卡自动号
        /// </summary>
        public int? LastMakeCardAutoCode { get; set; }

        /// <summary>
        /// 卡片状态
        /// </summary>
        public int? State { get; set; }

        /// <summary>
        /// 自动ID
        /// </summary>
        public int AutoCode { get; set; }

        /// <summary>
        /// 卡片类型
        /// </summary>
        public byte? CardTypeCode { get; set; }

        /// <summary>
        /// 卡片类型名称
        /// </summary>
        public string? CardType { get; set; }

        /// <summary>
        /// 钥匙卡类型编号
        /// </summary>
        public string? KeyType { get; set; }

        /// <summary>
        /// 入住类型编码
        /// </summary>
        public string? CheckInTypeCode { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        public string? UserID { get; set; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        public string? UserName { get; set; }

        /// <summary>
        /// 证件类型
        /// </summary>
        public string? IDType { get; set; }

        /// <summary>
        /// 证件号
        /// </summary>
        public string? IDCode { get; set; }

        /// <summary>
        /// 启用时间/入住时间/生效时间
        /// </summary>
        public DateTime? CheckInDate { get; set; }

        /// <summary>
        /// 离店/失效时间
        /// </summary>
        public DateTime? CheckOutDate { get; set; }

        /// <summary>
        /// 入住天数
        /// </summary>
        public int? IntoRoomSumDay { get; set; }

        /// <summary>
        /// 大楼编码
        /// </summary>
        public string? BuildingCode { get; set; }

        /// <summary>
        /// 大楼名称
        /// </summary>
        public string? Building { get; set; }

        /// <summary>
        /// 层列表
        /// </summary>
        public string? LayerList { get; set; }

        /// <summary>
        /// 房间编码
        /// </summary>
        public string? RoomCode { get; set; }

        /// <summary>
        /// 子房间编码
        /// </summary>
        public string? SubRoomCode { get; set; }

        /// <summary>
        /// 房间名称
        /// </summary>
        public string? RoomName { get; set; }

        /// <summary>
        /// 客房类型
        /// </summary>
        public string? RoomType { get; set; }

        /// <summary>
        /// 锁具类型
        /// </summary>
        public int? LockType { get; set; }

        /// <summary>
        /// 锁具编号列表
        /// </summary>
        public string? LockNoList { get; set; }

        /// <summary>
        /// 发卡日期
        /// </summary>
        public DateTime? MakeCardDate { get; set; }

        /// <summary>
        /// 退卡／消卡时间
        /// </summary>
        public DateTime? ReturnCardDate { get; set; }

        /// <summary>
        /// 失效时间
        /// </summary>
        public DateTime? DisableDate { get; set; }

        /// <summary>
        /// 挂失时间/发卡时间
        /// </summary>
        public DateTime? LostOrderDate { get; set; }

        /// <summary>
        /// 挂失卡片号
        /// </summary>
        public string? LostCardCode { get; set; }

        /// <summary>
        /// 挂失卡片时间/重做时间
        /// </summary>
        public DateTime? LostCardDate { get; set; }
        /// <summary>
        /// Returns the lost-card validation number, which this model keeps in IDDate; its own
        /// comment also describes it as the issue time. Read it through this method so callers do
        /// not depend on which property holds it. A missing value comes back as 0, not null. Any
        /// check that compares the result with LastMakeCardAutoCode or AutoCode has to treat 0 as
        /// "not recorded". Otherwise a record without IDDate could wrongly match another record
        /// whose number is 0.
        /// </summary>
        public int LossCardAutoCode()
        {
            // Null maps to 0. For example, IDDate = null returns 0, and IDDate = 57 returns 57. A
            // stored 0 and a missing value look the same to the caller.
            return IDDate??default(int);
        }

        /// <summary>
        /// 卡片编号
        /// </summary>
        public byte? ReplaceNo { get; set; }

        /// <summary>
        /// 权限区域列表/特殊定义
        /// </summary>
        public string? AreaList { get; set; }

        /// <summary>
        /// 额外楼层
        /// </summary>
        public string? ExtFloorList { get; set; }

        /// <summary>
        /// 额外房间列表
        /// </summary>
        public string? ExtRooms { get; set; }

        /// <summary>
        /// 反锁开闭
        /// bool:能否开反锁
        /// /// </summary>
        public bool? CanOpenDBLock { get; set; }

        /// <summary>
        /// 信道模式：false通道 true频道
        /// /// </summary>
        public bool? ChanelMode { get; set; }

        /// <summary>
        /// 时间段1
        /// </summary>
        public string? TimeSection1 { get; set; }

        /// <summary>
        /// 时间段2
        /// </summary>
        public string? TimeSection2 { get; set; }

        /// <summary>
        /// 时间段3
        /// </summary>
        public string? TimeSection3 { get; set; }

        /// <summary>
        /// 订单号
        /// </summary>
        public string? BillNo { get; set; }

        /// <summary>
        /// 预排卡
        /// </summary>
        public bool? IsPlanOrder { get; set; }

        /// <summary>
        /// 是否有消费订单
        /// </summary>
        public bool? HasConsumeOrders { get; set; }

        /// <summary>
        /// 挂失卡验证自动码
        /// 发卡时间
        /// </summary>
        public int? IDDate { get; set; }

        /// <summary>
        /// 钥匙类型   押金类型 UintState
        /// </summary>
        public byte? KeyCoder { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public string? Operator { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string? Remark { get; set; }
    }
}
