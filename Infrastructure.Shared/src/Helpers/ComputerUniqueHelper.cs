using System.Linq;
using System.Net.NetworkInformation;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// 本机唯一标识
    /// </summary>
    public static class ComputerUniqueHelper
    {
        /// <summary>
        /// 第一个已连接的非回环网卡的 MAC 地址（如 00-11-22-33-44-55），没有时返回空字符串
        /// </summary>
        public static string GetMacAddress()
        {
            var nic = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up
                    && n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                    && n.GetPhysicalAddress().GetAddressBytes().Length > 0);
            return nic == null ? string.Empty : string.Join("-", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
        }
    }
}
