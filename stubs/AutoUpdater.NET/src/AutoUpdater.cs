// Stand-in for the AutoUpdater.NET package (namespace AutoUpdaterDotNET), written from the calls in
// this repo: it reads an XML app-cast (<item><version/><url/></item>), compares the
// version with the running assembly, raises CheckForUpdateEvent, and downloads the update file.
using System.Net.Http;
using System.Reflection;
using System.Xml.Linq;

namespace AutoUpdaterDotNET;

public enum RemindLaterFormat
{
    Minutes,
    Hours,
    Days
}

public static class AutoUpdater
{
    public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);

    public static event CheckForUpdateEventHandler? CheckForUpdateEvent;

    public static string? AppTitle { get; set; }
    public static bool Mandatory { get; set; }
    public static bool ReportErrors { get; set; }
    public static bool LetUserSelectRemindLater { get; set; }
    public static bool TopMost { get; set; }
    public static RemindLaterFormat RemindLaterTimeSpan { get; set; }
    public static int RemindLaterAt { get; set; }
    public static bool ShowRemindLaterButton { get; set; }
    public static bool ShowSkipButton { get; set; }
    public static bool Synchronous { get; set; }
    public static bool RunUpdateAsAdmin { get; set; }

    /// <summary>Further app-cast addresses, tried in turn when the one given to Start fails.</summary>
    public static IEnumerable<string>? SourceAppCastURL { get; set; }

    public static bool IsDownloading { get; private set; }

    private static readonly string DownloadPath = Path.Combine(Path.GetTempPath(), "AutoUpdater");

    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(30) };

    public static void Start(string appCast, Assembly? myAssembly = null)
    {
        var assembly = myAssembly ?? Assembly.GetEntryAssembly();
        if (Synchronous)
            Check(appCast, assembly).GetAwaiter().GetResult();
        else
            _ = Task.Run(() => Check(appCast, assembly));
    }

    private static async Task Check(string appCast, Assembly? assembly)
    {
        var args = new UpdateInfoEventArgs { InstalledVersion = assembly?.GetName().Version };
        var urls = new List<string> { appCast };
        if (SourceAppCastURL != null)
            urls.AddRange(SourceAppCastURL.Where(u => !string.IsNullOrWhiteSpace(u) && u != appCast));
        foreach (var url in urls)
        {
            try
            {
                var xml = await Http.GetStringAsync(url);
                var item = XDocument.Parse(xml).Descendants("item").First();
                args.CurrentVersion = item.Element("version")?.Value;
                args.DownloadURL = item.Element("url")?.Value;
                args.IsUpdateAvailable = Version.TryParse(args.CurrentVersion, out var current)
                                         && args.InstalledVersion != null && current > args.InstalledVersion;
                args.Error = null;
                break;
            }
            catch (Exception ex)
            {
                args.Error = ex;
            }
        }
        CheckForUpdateEvent?.Invoke(args);
    }

    /// <summary>Downloads the update file; true when it was saved completely.</summary>
    public static async Task<bool> DownloadUpdate(UpdateInfoEventArgs args)
    {
        if (string.IsNullOrEmpty(args.DownloadURL))
            return false;
        IsDownloading = true;
        try
        {
            Directory.CreateDirectory(DownloadPath);
            var file = Path.Combine(DownloadPath, Path.GetFileName(new Uri(args.DownloadURL).LocalPath));
            using (var source = await Http.GetStreamAsync(args.DownloadURL))
            using (var target = File.Create(file))
            {
                await source.CopyToAsync(target);
            }
            return true;
        }
        catch (Exception ex)
        {
            args.Error = ex;
            return false;
        }
        finally
        {
            IsDownloading = false;
        }
    }

    /// <summary>Starts the download in the background and reports completion to the callback.</summary>
    public static void DownloadUpdateX(UpdateInfoEventArgs args, Action<bool> completed)
    {
        _ = Task.Run(async () => completed(await DownloadUpdate(args)));
    }
}
