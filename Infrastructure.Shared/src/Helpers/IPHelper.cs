using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// 本机 IP 和端口
    /// </summary>
    public class IPHelper
    {
        /// <summary>
        /// 本机所有已连接网卡的 IPv4 地址（不含回环地址）
        /// </summary>
        public static List<string> GetLocalAllIP()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a.Address))
                .Select(a => a.Address.ToString())
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// 本机第一个 IPv4 地址
        /// </summary>
        public static string GetLocalFirstIP()
        {
            return GetLocalAllIP().FirstOrDefault();
        }

        /// <summary>
        /// 是否为有效端口号（1-65535）
        /// </summary>
        public static bool IsIPPort(string port)
        {
            return int.TryParse(port, out int p) && p > 0 && p <= IPEndPoint.MaxPort;
        }

        /// <summary>
        /// 端口是否已被监听或连接占用
        /// </summary>
        public static bool IsPortInUse(int port)
        {
            var properties = IPGlobalProperties.GetIPGlobalProperties();
            return properties.GetActiveTcpListeners().Any(e => e.Port == port)
                || properties.GetActiveUdpListeners().Any(e => e.Port == port)
                || properties.GetActiveTcpConnections().Any(c => c.LocalEndPoint.Port == port);
        }
    }
}
