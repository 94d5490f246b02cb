using System.Net.NetworkInformation;

namespace ObdaNo.Application.Contracts.Dtos.Employees
{
    /// <summary>
    /// The strings default to empty, but the host name and IP may stay null.
    /// </summary>
    public class LoginDto
    {
        /// <summary>
        /// 工号
        /// </summary>
        public string UserId { get; set; } = string.Empty;
        /// <summary>
        /// 密码(最长8个字符)
        /// </summary>
        public string Password { get; set; } = string.Empty;

        /// <summary>
        /// 客户端计算机名称
        /// </summary>
        public string? HostName { get; set; }

        /// <summary>
        /// 客户端ip地址
        /// </summary>
        public string? HostIp { get; set; }
    }
}
