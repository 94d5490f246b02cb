namespace Infrastructure.Shared.Models
{
    /// <summary>
    /// 云服务器注册请求/应答
    /// </summary>
    public class OpenApplicationReg
    {
        /// <summary>
        /// 操作名
        /// </summary>
        public string method { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public Data data { get; set; }

        /// <summary>
        /// 结果码
        /// </summary>
        public int? resultCode { get; set; }

        /// <summary>
        /// 失败原因
        /// </summary>
        public string reason { get; set; }
    }

    /// <summary>
    /// 云服务器注册数据
    /// </summary>
    public class Data
    {
        public string primaryId { get; set; }

        /// <summary>
        /// 申请码
        /// </summary>
        public string applicationCode { get; set; }

        /// <summary>
        /// 写卡结果（1 成功，2 失败）
        /// </summary>
        public int? regiterResult { get; set; }

        /// <summary>
        /// 审核状态（0/3 已取消，1 审核中，2 已发注册码，4 注册码已使用）
        /// </summary>
        public int? registerState { get; set; }

        /// <summary>
        /// 注册码
        /// </summary>
        public string registerCode { get; set; }

        /// <summary>
        /// 酒店名称
        /// </summary>
        public string hotelName { get; set; }
    }
}
