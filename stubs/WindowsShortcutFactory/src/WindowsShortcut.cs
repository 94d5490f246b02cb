// Stand-in for WindowsShortcutFactory.WindowsShortcut: a Windows shell link (.lnk), read and written through the
// shell's WScript.Shell COM object; on other systems Load and Save throw PlatformNotSupportedException.
namespace WindowsShortcutFactory;

public sealed class WindowsShortcut : IDisposable
{
    public string? Path { get; set; }

    public string? WorkingDirectory { get; set; }

    public string? IconLocation { get; set; }

    public string? Description { get; set; }

    public static WindowsShortcut Load(string path)
    {
        var link = Shell().CreateShortcut(path);
        return new WindowsShortcut
        {
            Path = link.TargetPath,
            WorkingDirectory = link.WorkingDirectory,
            IconLocation = link.IconLocation,
            Description = link.Description,
        };
    }

    public void Save(string path)
    {
        var link = Shell().CreateShortcut(path);
        link.TargetPath = Path ?? "";
        link.WorkingDirectory = WorkingDirectory ?? "";
        link.IconLocation = IconLocation ?? "";
        link.Description = Description ?? "";
        link.Save();
    }

    public void Dispose()
    {
    }

    private static dynamic Shell()
    {
        if (!OperatingSystem.IsWindows())
        {
            throw new PlatformNotSupportedException("Windows shortcuts (.lnk) need the Windows shell.");
        }
        return Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", true)!)!;
    }
}
