// Stand-in for Furion's app localization: settings from "LocalizationSettings" (ResourcesPath, SupportedCultures,
// DefaultCulture); UseAppLocalization() picks the culture of each request (query string, cookie, Accept-Language).
using System.Globalization;
using Furion;
using Microsoft.AspNetCore.Localization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Furion.Localization
{
    public sealed class LocalizationSettingsOptions
    {
        public string ResourcesPath { get; set; } = "Resources";

        public string[] SupportedCultures { get; set; } = [];

        public string DefaultCulture { get; set; } = "zh-Hans";

        internal static LocalizationSettingsOptions From(IConfiguration configuration)
        {
            var settings = new LocalizationSettingsOptions();
            configuration.GetSection("LocalizationSettings").Bind(settings);
            return settings;
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    using Furion.Localization;

    public static class FurionLocalizationServiceCollectionExtensions
    {
        public static IServiceCollection AddAppLocalization(this IServiceCollection services, Action<LocalizationSettingsOptions>? configure = null)
        {
            var settings = LocalizationSettingsOptions.From(App.Configuration);
            services.AddLocalization(options => options.ResourcesPath = settings.ResourcesPath);
            configure?.Invoke(settings);
            return services;
        }

        public static IMvcBuilder AddAppLocalization(this IMvcBuilder builder, Action<LocalizationSettingsOptions>? configure = null)
        {
            builder.Services.AddAppLocalization(configure);
            return builder;
        }
    }
}

namespace Microsoft.AspNetCore.Builder
{
    using Furion.Localization;

    public static class FurionLocalizationApplicationBuilderExtensions
    {
        /// <summary>
        /// Request localization over LocalizationSettings:SupportedCultures (when empty: the cultures of the
        /// Lang.{culture}.json files in ResourcesPath) with LocalizationSettings:DefaultCulture as the default.
        /// </summary>
        public static IApplicationBuilder UseAppLocalization(this IApplicationBuilder app)
        {
            var configuration = (IConfiguration?)app.ApplicationServices.GetService(typeof(IConfiguration)) ?? App.Configuration;
            var settings = LocalizationSettingsOptions.From(configuration);
            var names = settings.SupportedCultures.ToList();
            if (names.Count == 0)
            {
                var folder = Path.Combine(AppContext.BaseDirectory, settings.ResourcesPath);
                if (Directory.Exists(folder))
                {
                    names.AddRange(Directory.GetFiles(folder, "Lang.*.json").Select(f => Path.GetFileNameWithoutExtension(f)["Lang.".Length..]));
                }
            }
            names.Insert(0, settings.DefaultCulture);
            var cultures = names.Distinct(StringComparer.OrdinalIgnoreCase)
                .Select(n => { try { return CultureInfo.GetCultureInfo(n); } catch (CultureNotFoundException) { return null; } })
                .Where(c => c != null)
                .Cast<CultureInfo>()
                .ToList();
            var options = new RequestLocalizationOptions
            {
                DefaultRequestCulture = new RequestCulture(cultures.FirstOrDefault() ?? CultureInfo.InvariantCulture),
                SupportedCultures = cultures,
                SupportedUICultures = cultures,
            };
            return app.UseRequestLocalization(options);
        }
    }
}
