/*
 * Tracks the ordered, consumed and remaining counts for one consumption type, keeping OrderTimes
 * equal to LeftTimes plus ConsumeTimes, with a null ConsumeTimes counted as 0. Each of the two
 * setters clamps a negative value to 0, stores it through the base SetProperty, then recomputes
 * the other.
 */
using ObdaNo.Domain.Model.Dtos;
using System;

namespace ObdaNo.Domain.Model.Dtos.ConsumeServices
{
    /// <summary>
    /// 消费订单次数信息模型
    /// </summary>
    public class ConsumeOrderTimesDto : DataGridDto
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
        /// 总消费次数/预买次数 /消耗溢 UintCount
        /// </summary>
        public int? OrderTimes
        {
            get=>orderTimes;
            set
            {
                if(value != null&&value < 0) value = 0;
                // This equality check ends the setters' calls to each other. For example,
                // OrderTimes 2 with ConsumeTimes 5 gives LeftTimes -3, which is clamped to 0 and
                // then sets OrderTimes back to 5.
                if (orderTimes == value) return;
                SetProperty(ref orderTimes, value);
                LeftTimes = value - (ConsumeTimes ?? 0);
            }
        }
        /// <summary>
        /// 已消费次数/总消费次数=已消费次数 UintCount
        /// </summary>
        public int? ConsumeTimes { get; set; }
        /// <summary>
        /// 剩余次数
        /// </summary>
        public int? LeftTimes 
        {
            get=>leftTimes;
            set
            {
                if (value != null && value < 0) value = 0;
                if (leftTimes == value) return;
                SetProperty(ref leftTimes, value);
                // A null LeftTimes makes OrderTimes null, and that call returns at its own
                // equality check.
                OrderTimes = value + (ConsumeTimes ?? 0);
            }
        }
        
        private int? orderTimes;
        private int? leftTimes;
    }
}
