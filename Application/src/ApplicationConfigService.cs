using Furion.DependencyInjection;
using Infrastructure.Shared.Configs;

namespace Application;

/// <summary>
/// 本地客户端配置
/// </summary>
public class ApplicationConfigService : ConfigService<ApplicationConfig>, ISingleton, IPrivateDependency
{

}
