using System;
using System.Net.Http;

namespace Infrastructure.Shared.CloudServers
{
    /// <summary>
    /// 云服务器客户端。地址取自设置 ObdanoCloudServer（环境变量，与服务端配置键同名）；
    /// 未设置时没有 BaseAddress，按相对地址的请求会失败而不会发出。
    /// </summary>
    public static class CloudServerHttpClient
    {
        public static HttpClient Instance { get; } = Create();

        private static HttpClient Create()
        {
            var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
            if (Uri.TryCreate(Environment.GetEnvironmentVariable("ObdanoCloudServer"), UriKind.Absolute, out var uri))
            {
                client.BaseAddress = uri;
            }
            return client;
        }
    }
}
