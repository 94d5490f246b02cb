using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Application;
using Furion.Schedule;
using Furion.UnifyResult;
using Infrastructure.Shared.Configs;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
using ObdaNo.Application.HostServices;
using ObdaNo.Application.SignalRs.Server;
using ObdaNo.Infrastructure.SqlSugar;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Maintenance.Tests;

/// <summary>
/// The Service host as ObdaNo.Web Program wires it (Furion Inject without auto-registered background services, the scheduler,
/// AddSqlSugar, the three hosted services, SignalR with /ServerHub), listening on a free loopback port. It works on a
/// database of its own (<see cref="DbName"/>, made afresh from the schema on the server of ConnectionStrings__Default),
/// so backup, restore and clear never touch another database. mysqldump/mysql are the distribution's, reached through
/// the MysqlDumpPath setting (a folder bin/ with links to them) and the server address in that folder's my.cnf (MYSQL_HOME).
/// Database, folder and ApplicationConfig.json are this build's own (named after its output folder): a run of these
/// tests from another clone or build slot on the same machine and MariaDB server works on its own, and neither drops
/// the other's database, restores over it, checks out its rooms or rewrites its settings.
/// </summary>
internal static class Host
{
    private static readonly string Own = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(AppContext.BaseDirectory)))[..8].ToLowerInvariant();
    public static readonly string DbName = "obdano_maintenance_" + Own;
    public static readonly string MysqlFolder = Path.Combine(Path.GetTempPath(), "obdano-maintenance-mysql-" + Own);

    private static readonly Lazy<Task<WebApplication>> App = new(StartAsync);

    public static Task<WebApplication> Started => App.Value;

    public static readonly string Url = "http://127.0.0.1:" + FreePort();

    /// <summary>File name and bytes of each upload the cloud server stand-in (on this machine) received.</summary>
    public static readonly ConcurrentQueue<(string Name, byte[] Bytes)> Uploads = new();

    private static async Task<WebApplication> StartAsync()
    {
        var server = new MySqlConnectionStringBuilder(Environment.GetEnvironmentVariable("ConnectionStrings__Default")
            ?? "Server=127.0.0.1;Port=3366;Uid=obdano;Pwd=obdano;");
        await CreateDatabase(server);
        PrepareMysqlFolder(server);

        // Database, user and password in the places the backup code reads them (2nd, 3rd, 4th).
        var connectionString = $"Server={server.Server};Database={DbName};Uid={server.UserID};Pwd={server.Password};Port={server.Port};AllowUserVariables=true;";
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Configuration["ConnectionStrings:Default"] = connectionString;
        builder.WebHost.UseUrls(Url);
        // The log upload's cloud server is a setting (ObdanoCloudServer); here it points at this host.
        Environment.SetEnvironmentVariable("ObdanoCloudServer", Url);
        builder = builder.Inject((_, options) => options.AutoRegisterBackgroundService = false);
        builder.Services.AddSchedule(_ => { });
        builder.Services.AddSqlSugar(builder.Configuration);
        builder.Services.AddHostedService<WebServiceHostedService>();
        builder.Services.AddHostedService<RoomInfoHostedService>();
        builder.Services.AddHostedService<CardStateHostedService>();
        builder.Services.AddSignalR();
        builder.Services.AddControllers().AddInjectWithUnifyResult<RESTfulResultProvider>();
        var app = builder.Build();
        app.UseInject();
        app.MapHub<ServerHub>("/ServerHub");
        app.MapPost("/ObdanoLog/Upload", async (HttpRequest request) =>
        {
            var file = (await request.ReadFormAsync()).Files["logsZip"]!;
            using var bytes = new MemoryStream();
            await file.CopyToAsync(bytes);
            Uploads.Enqueue((file.FileName, bytes.ToArray()));
        });

        var configService = app.Services.GetRequiredService<ApplicationConfigService>();
        // ConfigService<T> keeps <T>.json in ProgramData/<entry assembly>, and the entry assembly of every test process
        // is "testhost": /usr/share/testhost/ApplicationConfig.json would be shared with every other test process, whose
        // writes (UpdateDb's, the restore log's, the MysqlDumpPath below) overwrite this one's. It keeps its own file,
        // fresh each run, in its own folder, before the hosted services start (UpdateDb writes it).
        var configFile = Path.Combine(MysqlFolder, "ApplicationConfig.json");
        File.Delete(configFile);
        typeof(ConfigService<ApplicationConfig>).GetField("<ConfigFilePath>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)!
            .SetValue(configService, configFile);
        var config = configService.GetConfig();
        config.MysqlDumpPath = Path.Combine(MysqlFolder, "bin", "mysqldump");
        configService.SaveConfig(config);

        await app.StartAsync();
        // The update check goes first to an outside host (a placeholder); the tests keep off the network.
        app.Services.GetRequiredService<ISchedulerFactory>().RemoveJob("CheckUpdateJob");
        return app;
    }

    private static async Task CreateDatabase(MySqlConnectionStringBuilder server)
    {
        var admin = new MySqlConnectionStringBuilder(server.ConnectionString) { Database = "" };
        await using (var connection = new MySqlConnection(admin.ConnectionString))
        {
            await connection.OpenAsync();
            await using var command = new MySqlCommand(
                $"DROP DATABASE IF EXISTS `{DbName}`; CREATE DATABASE `{DbName}` CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;", connection);
            await command.ExecuteNonQueryAsync();
        }
        // The schema holds triggers with DELIMITER, which only the mysql client reads.
        var schema = Path.Combine(RepoRoot(), "ObdaNo.Infrastructure.SqlSugar", "Sql", "schema.sql");
        var mysql = Process.Start(new ProcessStartInfo("mysql",
            ["-h", server.Server, "-P", server.Port.ToString(), "-u" + server.UserID, "-p" + server.Password, DbName])
        { RedirectStandardInput = true, RedirectStandardError = true })!;
        await mysql.StandardInput.WriteAsync(await File.ReadAllTextAsync(schema));
        mysql.StandardInput.Close();
        var error = await mysql.StandardError.ReadToEndAsync();
        await mysql.WaitForExitAsync();
        if (mysql.ExitCode != 0) throw new InvalidOperationException("schema: " + error);
    }

    private static void PrepareMysqlFolder(MySqlConnectionStringBuilder server)
    {
        var bin = Path.Combine(MysqlFolder, "bin");
        Directory.CreateDirectory(bin);
        foreach (var tool in new[] { "mysqldump", "mysql" })
        {
            var link = Path.Combine(bin, tool);
            if (File.Exists(link)) File.Delete(link);
            File.CreateSymbolicLink(link, FindOnPath(tool));
        }
        File.WriteAllText(Path.Combine(MysqlFolder, "my.cnf"), $"[client]\nhost={server.Server}\nport={server.Port}\n");
        Environment.SetEnvironmentVariable("MYSQL_HOME", MysqlFolder);
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static string FindOnPath(string tool) =>
        (Environment.GetEnvironmentVariable("PATH") ?? "").Split(':').Select(d => Path.Combine(d, tool)).First(File.Exists);

    private static string RepoRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir!.FullName, "Program.sln"))) dir = dir.Parent;
        return dir.FullName;
    }

    /// <summary>A request scope whose caller is the operator <paramref name="userId"/> (the client sends it in the UserId header).</summary>
    public static AsyncServiceScope As(string userId)
    {
        // Not async: the caller must see the HttpContext set here (it is kept in an AsyncLocal).
        var scope = Started.GetAwaiter().GetResult().Services.CreateAsyncScope();
        var context = new DefaultHttpContext { RequestServices = scope.ServiceProvider };
        context.Request.Headers["UserId"] = userId;
        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = context;
        return scope;
    }

    public static T Get<T>(this AsyncServiceScope scope) where T : notnull => scope.ServiceProvider.GetRequiredService<T>();

    public static string Code(int length = 6) => Guid.NewGuid().ToString("N")[..length].ToUpperInvariant();

    /// <summary>Polls <paramref name="check"/> until it holds or <paramref name="seconds"/> pass.</summary>
    public static async Task<bool> Eventually(Func<Task<bool>> check, int seconds = 30)
    {
        for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; await Task.Delay(300))
            if (await check()) return true;
        return await check();
    }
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
