using System;

namespace ObdaNo.Domain.Model.Dtos.ConsumeServices
{
    /// <summary>
    /// 消费记录模型
    /// </summary>
    public class ConsumeRecordDto
    {
        /// <summary>
        /// 自动ID
        /// </summary>
        public int AutoCode { get; set; }

        /// <summary>
        /// 消费类型编号
        /// </summary>
        public byte TypeCode { get; set; }

        /// <summary>
        /// 消费类型名称
        /// </summary>
        public string? ConsumeName { get; set; }

        /// <summary>
        /// 流水序号
        /// </summary>
        public int SeqNo { get; set; }

        /// <summary>
        /// 消费数额/天数
        /// </summary>
        public int? ConsumeCount { get; set; }

        /// <summary>
        /// 消费时间
        /// </summary>
        public DateTime? ConsumeDateTime { get; set; }

        /// <summary>
        /// 发卡时间
        /// </summary>
        public int IDDate { get; set; }

        /// <summary>
        /// 卡片号
        /// </summary>
        public string? CardCode { get; set; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        public string? UserName { get; set; }

        /// <summary>
        /// 房间名称
        /// </summary>
        public string? RoomName { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        public string? Operator { get; set; }

        /// <summary>
        /// 操作台
        /// </summary>
        public string? WorkStation { get; set; }
    }
}
