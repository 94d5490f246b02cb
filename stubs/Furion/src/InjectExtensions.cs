// Stand-in for Furion's start-up extensions: Inject() on the web and generic host builders, UseInject() on the app.
// Inject(): adds the top-level *.json files beside the program to configuration (after appsettings*.json, so
// environment variables and the command line still win), keeps the container for App, runs the AppStartup classes,
// registers the marker services (ITransient/IScoped/ISingleton) of the scanned assemblies and IHttpContextAccessor.
using System.Reflection;
using System.Runtime.CompilerServices;
using Furion;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Microsoft.AspNetCore.Builder
{
    public static class FurionWebInjectExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static WebApplicationBuilder Inject(this WebApplicationBuilder builder, Action<WebApplicationBuilder, InjectOptions>? configure = null)
        {
            Scanner.Root ??= Assembly.GetCallingAssembly();
            var options = new InjectOptions();
            configure?.Invoke(builder, options);
            FurionHost.AddJsonFiles(builder.Configuration);
            App.Configuration = builder.Configuration;
            builder.Host.UseServiceProviderFactory(context => new FurionHost.CapturingFactory(context.HostingEnvironment.IsDevelopment()));
            FurionHost.AddServices(builder.Services, options);
            return builder;
        }

        public static IApplicationBuilder UseInject(this IApplicationBuilder app)
        {
            App.RootServices ??= app.ApplicationServices;
            return app;
        }
    }
}

namespace Microsoft.Extensions.Hosting
{
    public static class FurionHostInjectExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IHostBuilder Inject(this IHostBuilder builder, Action<IHostBuilder, InjectOptions>? configure = null)
        {
            Scanner.Root ??= Assembly.GetCallingAssembly();
            var options = new InjectOptions();
            configure?.Invoke(builder, options);
            builder.ConfigureAppConfiguration((_, config) => FurionHost.AddJsonFiles(config));
            builder.UseServiceProviderFactory(context => new FurionHost.CapturingFactory(context.HostingEnvironment.IsDevelopment()));
            builder.ConfigureServices((context, services) =>
            {
                App.Configuration = context.Configuration;
                FurionHost.AddServices(services, options);
            });
            return builder;
        }
    }
}

namespace Furion
{
    internal static class FurionHost
    {
        private static readonly string[] SkippedSuffixes = [".deps.json", ".runtimeconfig.json", ".runtimeconfig.dev.json", ".staticwebassets.runtime.json", ".staticwebassets.endpoints.json"];

        public static void AddJsonFiles(IConfigurationBuilder config)
        {
            var files = Directory.Exists(AppContext.BaseDirectory)
                ? Directory.GetFiles(AppContext.BaseDirectory, "*.json", SearchOption.TopDirectoryOnly)
                : [];
            var added = files
                .Where(f => !SkippedSuffixes.Any(s => f.EndsWith(s, StringComparison.OrdinalIgnoreCase)))
                .Where(f => !Path.GetFileName(f).StartsWith("appsettings.", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                .Select(f => new JsonConfigurationSource { Path = Path.GetFileName(f), Optional = true, ReloadOnChange = false, FileProvider = new Microsoft.Extensions.FileProviders.PhysicalFileProvider(AppContext.BaseDirectory) })
                .ToList();
            if (added.Count == 0)
            {
                return;
            }
            // After the last JSON source already there (appsettings.{env}.json), before environment variables and the command line.
            var sources = config.Sources;
            var at = 0;
            for (var i = 0; i < sources.Count; i++)
            {
                if (sources[i] is JsonConfigurationSource)
                {
                    at = i + 1;
                }
            }
            foreach (var source in added)
            {
                sources.Insert(at++, source);
            }
        }

        public static void AddServices(IServiceCollection services, InjectOptions options)
        {
            services.AddHttpContextAccessor();
            Scanner.RunStartups(services);
            Scanner.RegisterMarked(services, options.AutoRegisterBackgroundService);
        }

        /// <summary>The default container (scopes and build validated in Development, as the host does), kept for App.</summary>
        internal sealed class CapturingFactory(bool validate) : IServiceProviderFactory<IServiceCollection>
        {
            public IServiceCollection CreateBuilder(IServiceCollection services) => services;

            public IServiceProvider CreateServiceProvider(IServiceCollection containerBuilder)
            {
                var provider = containerBuilder.BuildServiceProvider(new ServiceProviderOptions { ValidateScopes = validate, ValidateOnBuild = validate });
                App.RootServices = provider;
                return provider;
            }
        }
    }
}
