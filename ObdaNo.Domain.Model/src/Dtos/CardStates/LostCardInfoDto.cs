using System;

namespace ObdaNo.Domain.Model.Dtos.CardStates
{
    /// <summary>
    /// 挂失卡信息模型
    /// </summary>
    public class LostCardInfoDto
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
        /// 用户ID
        /// </summary>
        public string? UserID { get; set; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        public string? UserName { get; set; }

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
        /// 房间代码
        /// </summary>
        public string? RoomCode { get; set; }

        /// <summary>
        /// 子房间代码
        /// </summary>
        public string? SubRoomCode { get; set; }

        /// <summary>
        /// 房间名称
        /// </summary>
        public string? RoomName { get; set; }

        /// <summary>
        /// 锁具编号列表
        /// </summary>
        public string? LockNoList { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public string? Operator { get; set; }

        /// <summary>
        /// 发卡日期
        /// </summary>
        public DateTime? MakeCardDate { get; set; }
    }
}
