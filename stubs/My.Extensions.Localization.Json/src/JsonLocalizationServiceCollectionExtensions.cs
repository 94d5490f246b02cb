// Stand-in for My.Extensions.Localization.Json: service registration of the JSON localizer.
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using My.Extensions.Localization.Json;

namespace Microsoft.Extensions.DependencyInjection;

public static class JsonLocalizationServiceCollectionExtensions
{
    public static IServiceCollection AddJsonLocalization(this IServiceCollection services, Action<JsonLocalizationOptions>? setupAction = null)
    {
        services.AddOptions();
        if (setupAction != null)
        {
            services.Configure(setupAction);
        }
        services.Replace(ServiceDescriptor.Singleton<IStringLocalizerFactory, JsonStringLocalizerFactory>());
        services.TryAddTransient(typeof(IStringLocalizer<>), typeof(StringLocalizer<>));
        services.TryAddTransient(sp => sp.GetRequiredService<IStringLocalizerFactory>().Create(typeof(JsonStringLocalizer)));
        return services;
    }
}
