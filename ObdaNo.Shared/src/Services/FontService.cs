/*
 * Sets the app-wide default font for WPF text by overriding the FontFamily default of TextElement
 * and TextBlock, choosing the font from the UI culture or the setup config.
 */
using Furion.DependencyInjection;

using Infrastructure.Shared.Configs;

using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ObdaNo.Shared.Services;

public class FontService : ITransient, IPrivateDependency
{
    public FontService()
    {
    }
    /// <summary>
    /// 初始化字体
    /// </summary>
    public void InitFont()
    {
        string fontName;
        // Only the exact neutral name "ar" matches here; a specific culture such as "ar-SA" takes
        // the config branch instead.
        if (CultureInfo.CurrentUICulture.Name == "ar")
        {
            fontName = "Segoe UI";//在阿拉伯语情况下用Segoe UI,因为它可以显示阿拉伯语的字体
        }
        else
        {
            fontName = SetupConfig.Instance.FontFamily ?? "Microsoft YaHei UI";
        }
        // WPF throws if OverrideMetadata is called twice for the same type, so InitFont can run
        // only once per process.
        TextElement.FontFamilyProperty.OverrideMetadata(
                typeof(TextElement),
                new FrameworkPropertyMetadata(
                    new FontFamily(fontName)
                )
            );
        //所有 TextBlock 默认字体
        TextBlock.FontFamilyProperty.OverrideMetadata(
            typeof(TextBlock),
            new FrameworkPropertyMetadata(
                new FontFamily(fontName)
            )
        );
    }
}
