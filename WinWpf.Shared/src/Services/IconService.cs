/*
 * Loads the entry assembly's icon from Resources/<assembly name>.ico under the app base directory,
 * once as a WPF image and once as a GDI icon for a tray icon. When the file is missing, both stay
 * null.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace WinWpf.Shared.Services;

public class IconService : ISingleton
{
    public IconService()
    {
        var path = AppContext.BaseDirectory + "/Resources/" + Assembly.GetEntryAssembly().GetName().Name + ".ico";
        if (File.Exists(path))
        {
            ApplicationIcon = new BitmapImage(new Uri(path));
            NotifyIcon = new Icon(path);
        }
    }
    /// <summary>
    /// 和应用程序图标一致的界面图标
    /// </summary>
    public BitmapImage ApplicationIcon { get; set; }

    /// <summary>
    /// NotifyIcon.Icon
    /// </summary>
    public Icon NotifyIcon { get; set; }

    public void Dispose()
    {
        ApplicationIcon?.StreamSource?.Dispose();
        NotifyIcon?.Dispose();
    }
}
