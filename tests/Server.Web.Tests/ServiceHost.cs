using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;

namespace Server.Web.Tests;

/// <summary>
/// The real eWeb program started as `eWeb Service --urls http://127.0.0.1:{free port}` from its build output, against the
/// database of ConnectionStrings__Default (scripts/db.sh exports it; inherited by the process).
/// </summary>
public sealed class ServiceHost : IAsyncLifetime
{
    private Process? _process;
    private readonly StringWriter _output = new();

    public Uri BaseAddress { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        var dir = typeof(ServiceHost).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "eWebDir").Value!;
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        BaseAddress = new Uri($"http://127.0.0.1:{port}");

        using var http = new HttpClient { BaseAddress = BaseAddress };
        for (var i = 0; i < 240; i++)
        {
            if (_process == null || _process.HasExited)
            {
                // The Service runs once per machine (named mutex "ObdaNo.Web.Service"): a second one exits with 0 at once.
                if (_process != null && (_process.ExitCode != 0 || i > 60))
                {
                    throw new InvalidOperationException($"eWeb exited with {_process.ExitCode}:\n{_output}");
                }
                _process?.Dispose();
                _process = Start(dir);
            }
            try
            {
                if ((await http.PostAsync("/ServerHub/negotiate?negotiateVersion=1", null)).IsSuccessStatusCode)
                {
                    return;
                }
            }
            catch (HttpRequestException)
            {
            }
            await Task.Delay(500);
        }
        throw new TimeoutException($"eWeb did not answer on {BaseAddress}:\n{_output}");
    }

    private Process Start(string dir)
    {
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = dir, RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var arg in new[] { Path.Combine(dir, "eWeb.dll"), "Service", "--urls", BaseAddress.ToString().TrimEnd('/') })
        {
            start.ArgumentList.Add(arg);
        }
        var process = Process.Start(start)!;
        process.OutputDataReceived += (_, e) => { lock (_output) _output.WriteLine(e.Data); };
        process.ErrorDataReceived += (_, e) => { lock (_output) _output.WriteLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        return process;
    }

    /// <summary>A client as the WPF client's: UserId and UserHostName headers on every request.</summary>
    public HttpClient Client(string userId)
    {
        var http = new HttpClient { BaseAddress = BaseAddress };
        http.DefaultRequestHeaders.Add("UserId", userId);
        http.DefaultRequestHeaders.Add("UserHostName", "tests");
        return http;
    }

    public Task DisposeAsync()
    {
        if (_process is { HasExited: false })
        {
            _process.Kill(true);
            _process.WaitForExit(10000);
        }
        _process?.Dispose();
        return Task.CompletedTask;
    }
}

internal static class Api
{
    /// <summary>POSTs as the client does (JSON body, or none) and returns the unified envelope.</summary>
    public static async Task<JsonNode> Post(this HttpClient http, string url, object? body = null)
    {
        var response = body == null ? await http.PostAsync(url, null) : await http.PostAsJsonAsync(url, body);
        Assert.True(response.IsSuccessStatusCode, $"{url}: {(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
        return JsonNode.Parse(await response.Content.ReadAsStringAsync())!;
    }

    /// <summary>The Data of a succeeded envelope.</summary>
    public static async Task<JsonNode?> Ok(this HttpClient http, string url, object? body = null)
    {
        var result = await http.Post(url, body);
        Assert.True(result["Succeeded"]!.GetValue<bool>(), $"{url}: {result["Errors"]}");
        return result["Data"];
    }

    public static string Code(int length = 6) => Guid.NewGuid().ToString("N")[..length].ToUpperInvariant();
}
