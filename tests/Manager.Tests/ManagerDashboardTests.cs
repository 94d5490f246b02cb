using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using ObdaNo.Web.Components.Manage.Services;

namespace Manager.Tests;

/// <summary>
/// The dashboard's client-package download (下载客户端), with the services registered as RunAsManager registers them.
/// </summary>
public class ManagerDashboardTests
{
    private static IHost BuildManagerHost()
    {
        var builder = Host.CreateApplicationBuilder();
        builder.Services.RegisterServices();
        return builder.Build();
    }

    [Fact]
    public async Task Download_builds_the_client_zip_under_wwwroot_and_returns_its_url()
    {
        using var host = BuildManagerHost();
        var dashboard = host.Services.GetRequiredService<ManagerDashboardService>();

        var package = await dashboard.CreateClientPackageAsync();

        Assert.Equal("obdaNo.zip", package.FileName);
        Assert.StartsWith("/Temps/obdaNo.zip?v=", package.Url);
        var zip = Path.Combine(AppContext.BaseDirectory, "wwwroot", "Temps", "obdaNo.zip");
        using var archive = System.IO.Compression.ZipFile.OpenRead(zip);
        Assert.Contains(archive.Entries, e => e.FullName.Replace('\\', '/') == "Setup/Pack/UserConfig.json");
    }

    [Fact]
    public async Task Download_is_refused_while_another_operation_runs()
    {
        using var host = BuildManagerHost();
        var dashboard = host.Services.GetRequiredService<ManagerDashboardService>();
        var session = host.Services.GetRequiredService<ManagerSessionService>();
        Assert.True(session.TryBeginExclusiveOperation());

        await Assert.ThrowsAsync<InvalidOperationException>(dashboard.CreateClientPackageAsync);

        session.EndExclusiveOperation();
    }
}
