using Microsoft.Extensions.Configuration;

namespace Domain.Shared.Extensions;

/// <summary>
/// 配置扩展
/// </summary>
public static class ConfigurationExtensions
{
    /// <summary>
    /// HTTPS 端口（配置键 HttpsPort），未配置或 0 表示不启用 HTTPS
    /// </summary>
    public static int GetHttpsPort(this IConfiguration configuration)
    {
        return int.TryParse(configuration["HttpsPort"], out var port) ? port : 0;
    }
}
