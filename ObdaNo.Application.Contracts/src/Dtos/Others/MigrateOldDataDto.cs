namespace ObdaNo.Application.Contracts.Dtos.Others
{
    /// <summary>
    /// 漫游老数据库到新数据库
    /// </summary>
    public class MigrateOldDataDto
    {
        /// <summary>
        /// 数据库类型
        /// </summary>
        public string? DbType { get; set; }

        /// <summary>
        /// 数据库服务器
        /// </summary>
        public string? DbServer { get; set; }

        /// <summary>
        /// 数据库名称
        /// </summary>
        public string? DbName { get; set; }

        /// <summary>
        /// access数据库文件路径
        /// </summary>
        public string? AccessDbFile { get; set; }

        /// <summary>
        /// 是否使用Windows身份验证
        /// </summary>
        public bool UseWindowAuth { get; set; }

        /// <summary>
        /// windows登录身份，0为已登录windows身份，Null无该选项，其它值为对应的Session ID身份
        /// </summary>
        public int? WindowsSessionId { get; set; }

        /// <summary>
        /// 数据库用户名
        /// </summary>
        public string? DbUser { get; set; }

        /// <summary>
        /// 数据库密码
        /// </summary>
        public string? DbPwd { get; set; }
    }
}
