// Stand-in for Furion's App: the container, configuration and current HttpContext the framework was started with.
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Furion;

public static class App
{
    private static IConfiguration? _configuration;

    /// <summary>Root container, captured when the host builds it (Inject) or by UseInject.</summary>
    public static IServiceProvider? RootServices { get; internal set; }

    public static IConfiguration Configuration
    {
        get => RootServices?.GetService<IConfiguration>() ?? _configuration ?? new ConfigurationBuilder().Build();
        internal set => _configuration = value;
    }

    public static HttpContext? HttpContext => RootServices?.GetService<IHttpContextAccessor>()?.HttpContext;

    /// <summary>The request's container while a request runs, else the root container.</summary>
    private static IServiceProvider Services => HttpContext?.RequestServices
        ?? RootServices
        ?? throw new InvalidOperationException("Furion: the host has not been built yet (call Inject() before Build()).");

    public static T GetRequiredService<T>() where T : notnull => Services.GetRequiredService<T>();

    public static T? GetService<T>() => (HttpContext?.RequestServices ?? RootServices) is { } sp ? sp.GetService<T>() : default;

    /// <summary>Writes the message to the log (category "MiniProfiler.{category}").</summary>
    public static void PrintToMiniProfiler(string category, string state, string? message = null)
    {
        RootServices?.GetService<ILoggerFactory>()?.CreateLogger("MiniProfiler." + category)
            .LogInformation("[{State}] {Message}", state, message);
    }
}
