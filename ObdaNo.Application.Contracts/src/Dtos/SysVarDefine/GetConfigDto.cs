namespace ObdaNo.Application.Contracts.Dtos.SysVarDefine
{
    /// <summary>
    /// 获取参数配置Dto
    /// </summary>
    public class GetConfigDto
    {
        /// <summary>
        /// 更新内存标识
        /// </summary>
        public bool IsRefresh { get; set; }
    }
}
