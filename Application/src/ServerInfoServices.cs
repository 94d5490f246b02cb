/*
 * Reports the server's reachable addresses, ports and version through a dynamic API controller. IP
 * lists combine the optional configured external IP with the local IPs from GetLocalAllIP. The
 * port and URL methods parse the semicolon-separated urls setting and return 0 or empty results
 * when it is blank.
 */
using Application.Contracts;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using System.Reflection;
using Z.ExtensionMethods.VB;

namespace Application;
/// <summary>
/// 服务配置
/// </summary>
public class ServerInfoServices : IPHelper, IServerInfoServices, ITransient, IPrivateDependency, IDynamicApiController
{

    /// <summary>
    /// 获取所有IP
    /// </summary>
    /// <returns></returns>
    public List<string> GetAllIP()
    {
        List<string> allIP = new List<string>();

        // The configured external IP goes first, so GetFirstIp and the first entry URL prefer it
        // over local addresses.
        string externalIp = AppSettingsX.Instance.ServerExternalIp;
        if (externalIp.IsNotNullOrEmpty())
        {
            allIP.Add(externalIp);
        }

        var allLocalIp = GetLocalAllIP();
        allIP.AddRange(allLocalIp);

        return allIP;
    }

    /// <summary>
    /// 获取第一个IP
    /// </summary>
    /// <returns></returns>
    public string GetFirstIp()
    {
        return GetAllIP().FirstOrDefault();
    }

    /// <summary>
    /// 获取端口 - 获取第一个配置的端口
    /// </summary>
    /// <returns></returns>
    public int GetPort()
    {
        string urls = AppSettingsX.Instance.urls;

        if (urls.IsNullOrWhiteSpace())
        {
            return 0;
        }

        return urls.Split(";").First().Split(':').Last().ToInt();
    }
    public List<int> GetPorts()
    {
        string urls = AppSettingsX.Instance.urls;
        List<int> ports = new List<int>();

        if (urls.IsNullOrWhiteSpace())
        {
            return ports;
        }

        var urlLists = urls.Split(";");
        foreach (var url in urlLists)
        {
            // Skips empty pieces, such as the one after a trailing semicolon.
            if (url.IsNullOrWhiteSpace())
                continue;
            var port = url.Split(':').Last().ToInt();
            ports.Add(port);

        }

        return ports;
    }


    /// <summary>
    /// 获取服务端入口地址地址
    /// </summary>
    public string GetEntryUrl()
    {
        string urls = AppSettingsX.Instance.urls;

        if (urls.IsNullOrWhiteSpace())
        {
            return "";
        }

        return urls.Split(";").First().Replace("0.0.0.0", GetFirstIp(), StringComparison.OrdinalIgnoreCase);

    }

    /// <summary>
    /// 获取服务端入口地址地址
    /// </summary>
    public List<string> GetEntryUrls()
    {
        string urls = AppSettingsX.Instance.urls;
        List<string> urlList = new List<string>();

        if (urls.IsNullOrWhiteSpace())
        {
            return urlList;
        }

        var url = urls.Split(";").First();
        var ips = GetAllIP();

        // Makes one copy of the first URL for each known IP. A URL without the wildcard host is
        // therefore repeated unchanged once per IP.
        foreach (string ip in ips)
        {
            var urlNew = url.Replace("0.0.0.0", ip, StringComparison.OrdinalIgnoreCase);
            urlList.Add(urlNew);
        }


        return urlList;
    }


    /// <summary>
    /// 获取产品版本号
    /// </summary>
    /// <returns></returns>
    public string GetVersionNo()
    {
        return Assembly.GetEntryAssembly()?.GetName().Version?.ToString();
    }
}
