using Furion.Schedule;
using Furion.UnifyResult;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using ObdaNo.Infrastructure.SqlSugar;

namespace Application.Tests;

/// <summary>
/// The services as the Service host (ObdaNo.Web Program) wires them: Furion's Inject with auto-registered background
/// services off, the scheduler, ObdaNo.Infrastructure.SqlSugar AddSqlSugar (ConnectionStrings__Default from scripts/db.sh), SignalR and the
/// controllers with the unified result. The host is built, not started.
/// </summary>
internal static class Host
{
    private static readonly Lazy<WebApplication> App = new(() =>
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder = builder.Inject((_, options) => options.AutoRegisterBackgroundService = false);
        builder.Services.AddSchedule(_ => { });
        builder.Services.AddSqlSugar(builder.Configuration);
        builder.Services.AddSignalR();
        builder.Services.AddControllers().AddInjectWithUnifyResult<RESTfulResultProvider>();
        var app = builder.Build();
        app.UseInject();
        return app;
    });

    /// <summary>
    /// A request scope whose caller is the operator <paramref name="userId"/> (the client sends it in the UserId header).
    /// </summary>
    public static AsyncServiceScope As(string userId)
    {
        var scope = App.Value.Services.CreateAsyncScope();
        var context = new DefaultHttpContext { RequestServices = scope.ServiceProvider };
        context.Request.Headers["UserId"] = userId;
        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = context;
        return scope;
    }

    public static T Get<T>(this AsyncServiceScope scope) where T : notnull => scope.ServiceProvider.GetRequiredService<T>();

    /// <summary>A short code of its own for each test, so tests side by side on the shared database read only their own rows.</summary>
    public static string Code(int length = 6) => Guid.NewGuid().ToString("N")[..length].ToUpperInvariant();
}

/// <summary>The assemblies the Service host (ObdaNo.Web Configs/SingleFilePublish) has Furion scan; names that don't load are skipped.</summary>
public class SingleFilePublish : Furion.ISingleFilePublish
{
    public System.Reflection.Assembly[] IncludeAssemblies() => [];

    public string[] IncludeAssemblyNames() =>
    [
        "Application", "Application.Contracts", "Domain.IRepository", "Domain.Model", "Domain.Shared", "Infrastructure.Repository",
        "Infrastructure.Shared", "Infrastructure.SqlSugar", "LockSDK.Api", "LockSDK.Service", "ObdaNo.Application",
        "ObdaNo.Application.Contracts", "ObdaNo.Domain.IRepository", "ObdaNo.Domain.Model", "ObdaNo.Domain.Shared",
        "ObdaNo.Infrastructure.Repository", "ObdaNo.Infrastructure.SqlSugar",
    ];
}
