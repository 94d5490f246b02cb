using System;

namespace ObdaNo.Domain.Model.Dtos.ConsumeServices
{
    /// <summary>
    /// 消费订单详情汇总数据模型
    /// </summary>
    public class ConsumeOrderDetailSummaryDto
    {
        /// <summary>
        /// 消费类型
        /// </summary>
        public byte TypeCode { get; set; }

        /// <summary>
        /// 总消费/预买次数
        /// </summary>
        public int? OrderTimes { get; set; }

        /// <summary>
        /// 已消费次数
        /// </summary>
        public int? ConsumeTimes { get; set; }

        /// <summary>
        /// 剩余次数
        /// </summary>
        public int? LeftTimes { get; set; }
    }
}
