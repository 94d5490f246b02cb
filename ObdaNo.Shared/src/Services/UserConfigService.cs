/*
 * Exposes UserConfig through the inherited ConfigService members as a singleton.
 */
using ObdaNo.Domain.Shared;
using Furion.DependencyInjection;
using Infrastructure.Shared.Configs;

namespace ObdaNo.Shared.Services;

public class UserConfigService: ConfigService<UserConfig>, ISingleton
{

}
