using System.IO;
using System.Windows.Media.Imaging;

namespace WinWpf.Base.Shared.Helpers;

/// <summary>
/// 图片帮助类
/// </summary>
public static class BitmapImageHelper
{
    /// <summary>
    /// 把图片字节（如 PNG）转成 BitmapImage；为空时返回 null
    /// </summary>
    public static BitmapImage? GetImage(byte[]? bytes)
    {
        if (bytes == null || bytes.Length == 0) return null;
        var image = new BitmapImage();
        using var stream = new MemoryStream(bytes);
        image.BeginInit();
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.StreamSource = stream;
        image.EndInit();
        image.Freeze();
        return image;
    }
}
