namespace ObdaNo.Application.Contracts.Dtos.Others
{
    /// <summary>
    /// 云服务器数据Dto
    /// </summary>
    public class ObdanoCloudServerHomeDto
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public int resultCode { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public string reason { get; set; }
    }
}
