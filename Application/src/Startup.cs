using Furion;
using Microsoft.Extensions.DependencyInjection;

namespace Application;

/// <summary>
/// 认证模块启动器
/// </summary>
[AppStartup(800)]
public sealed class Startup : AppStartup
{
    /// <summary>
    /// 配置服务
    /// </summary>
    /// <param name="services"></param>
    public void ConfigureServices(IServiceCollection services)
    {
    }




}
