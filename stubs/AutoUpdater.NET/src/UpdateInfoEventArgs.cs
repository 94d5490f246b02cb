// Stand-in for the AutoUpdater.NET package: the result of an app-cast check.
namespace AutoUpdaterDotNET;

public class UpdateInfoEventArgs : EventArgs
{
    public bool IsUpdateAvailable { get; set; }
    public Exception? Error { get; set; }
    public string? DownloadURL { get; set; }
    public string? CurrentVersion { get; set; }
    public Version? InstalledVersion { get; set; }

    /// <summary>Name of the Windows service the installer restarts after the update.</summary>
    public string? ServiceName { get; set; }

    /// <summary>Whether the installer starts the service's UI after the update.</summary>
    public bool IsStartServiceUI { get; set; }
}

/// <summary>App-cast text handed to a custom parser (Winform.Base.Shared lists it for JSON source generation).</summary>
public class ParseUpdateInfoEventArgs : EventArgs
{
}
