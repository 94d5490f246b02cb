namespace ObdaNo.Domain.Model.Dtos.CardStates
{
    /// <summary>
    /// 卡片编号
    /// </summary>
    public class CardReplaceNoDto
    {
        /// <summary>
        /// 楼层卡编号
        /// </summary>
        public int? FloorCard { get; set; }

        /// <summary>
        /// 大楼卡编号
        /// </summary>
        public int? BuildingCard { get; set; }

        /// <summary>
        /// 管理卡编号
        /// </summary>
        public int? ManageCard { get; set; }

        /// <summary>
        /// 总卡编号
        /// </summary>
        public int? ChiefCard { get; set; }

        /// <summary>
        /// 闲时卡编号
        /// </summary>
        public int? TimeStopCard { get; set; }

        /// <summary>
        /// 退卡编号
        /// </summary>
        public int? CheckoutCard { get; set; }

        /// <summary>
        /// 员工卡编号
        /// </summary>
        public int? StaffCard { get; set; }

        /// <summary>
        /// 设置卡编号
        /// </summary>
        public int? LockSettingCard { get; set; }

        /// <summary>
        /// 应急卡编号
        /// </summary>
        public int? BackupCard { get; set; }
    }
}
