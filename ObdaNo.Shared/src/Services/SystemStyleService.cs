/*
 * Holds the UI style settings as observable properties for data binding, each returning a built-in
 * default colour or size until a value is stored. The constructor that takes a UserConfigService
 * reads the user config once and copies one of four numbered sets of its style fields into these
 * properties, chosen by SystemStyle. The parameterless constructor leaves every property at its
 * default. Setting a style property raises PropertyChanged through ObservableObject, and storing
 * null makes the getter return the default again.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Furion.DependencyInjection;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace ObdaNo.Shared.Services;

public class SystemStyleService : ObservableObject, ISingleton
{
    /// <summary>
    /// Plain auto-property: unlike the style properties, it raises no change notification when set.
    /// </summary>
    public bool SystemStyleSettingViewIsShow { get; set; }

    public SystemStyleService()
    {
        
    }

    /// <summary>
    /// The user config is read only here; nothing in this class reads it again afterwards.
    /// </summary>
    public SystemStyleService(UserConfigService userConfigService)
    {
        var userConfig = userConfigService.GetConfig();
        // The raw value is stored, but the SystemStyle getter maps null to 1 while the switch
        // below sees the raw null, so a null style reports 1 yet loads no set and leaves every
        // property at its default.
        SystemStyle = userConfig.SystemStyle;
        // Style 1 reads the unsuffixed fields, and styles 2 to 4 read the fields ending in the
        // same digit; any other value, such as 0 or 5, matches no case and the properties keep
        // their defaults.
        switch (userConfig.SystemStyle)
        {
            case 1:
                PageTitleBarBackground = userConfig.PageTitleBarBackground;
                PageBackground = userConfig.PageBackground;
                // A copied value may be null, in which case that property's getter falls back to
                // its default.
                PageFontSize = userConfig.PageFontSize;
                PageTitleForeground = userConfig.PageTitleForeground;
                PageFormBackground = userConfig.PageFormBackground;
                PageButtonBackground = userConfig.PageButtonBackground;
                PageDataGridBackground = userConfig.PageDataGridBackground;
                PageTabHeaderBackground = userConfig.PageTabHeaderBackground;
                PageTabHeaderForeground = userConfig.PageTabHeaderForeground;

                LeftMenuTabStyle = userConfig.LeftMenuTabStyle;
                LeftMenuTabBackground = userConfig.LeftMenuTabBackground;
                LeftMenuTabForeground = userConfig.LeftMenuTabForeground;
                LeftMenuTabSelectionBackground = userConfig.LeftMenuTabSelectionBackground;

                MainPageTopBackground = userConfig.MainPageTopBackground;
                MainPageBottomBackground = userConfig.MainPageBottomBackground;

                RoomStatusPageExpanderHeaderBackground = userConfig.RoomStatusPageExpanderHeaderBackground;
                RoomStatusPageExpanderBodyBackground = userConfig.RoomStatusPageExpanderBodyBackground;
                break;
            case 2:
                PageTitleBarBackground = userConfig.PageTitleBarBackground2;
                PageBackground = userConfig.PageBackground2;
                PageFontSize = userConfig.PageFontSize2;
                PageTitleForeground = userConfig.PageTitleForeground2;
                PageFormBackground = userConfig.PageFormBackground2;
                PageButtonBackground = userConfig.PageButtonBackground2;
                PageDataGridBackground = userConfig.PageDataGridBackground2;
                PageTabHeaderBackground = userConfig.PageTabHeaderBackground2;
                PageTabHeaderForeground = userConfig.PageTabHeaderForeground2;

                LeftMenuTabStyle = userConfig.LeftMenuTabStyle2;
                LeftMenuTabBackground = userConfig.LeftMenuTabBackground2;
                LeftMenuTabForeground = userConfig.LeftMenuTabForeground2;
                LeftMenuTabSelectionBackground = userConfig.LeftMenuTabSelectionBackground2;

                MainPageTopBackground = userConfig.MainPageTopBackground2;
                MainPageBottomBackground = userConfig.MainPageBottomBackground2;

                RoomStatusPageExpanderHeaderBackground = userConfig.RoomStatusPageExpanderHeaderBackground2;
                RoomStatusPageExpanderBodyBackground = userConfig.RoomStatusPageExpanderBodyBackground2;
                break;
            case 3:
                PageTitleBarBackground = userConfig.PageTitleBarBackground3;
                PageBackground = userConfig.PageBackground3;
                PageFontSize = userConfig.PageFontSize3;
                PageTitleForeground = userConfig.PageTitleForeground3;
                PageFormBackground = userConfig.PageFormBackground3;
                PageButtonBackground = userConfig.PageButtonBackground3;
                PageDataGridBackground = userConfig.PageDataGridBackground3;
                PageTabHeaderBackground = userConfig.PageTabHeaderBackground3;
                PageTabHeaderForeground = userConfig.PageTabHeaderForeground3;

                LeftMenuTabStyle = userConfig.LeftMenuTabStyle3;
                LeftMenuTabBackground = userConfig.LeftMenuTabBackground3;
                LeftMenuTabForeground = userConfig.LeftMenuTabForeground3;
                LeftMenuTabSelectionBackground = userConfig.LeftMenuTabSelectionBackground3;

                MainPageTopBackground = userConfig.MainPageTopBackground3;
                MainPageBottomBackground = userConfig.MainPageBottomBackground3;

                RoomStatusPageExpanderHeaderBackground = userConfig.RoomStatusPageExpanderHeaderBackground3;
                RoomStatusPageExpanderBodyBackground = userConfig.RoomStatusPageExpanderBodyBackground3;
                break;
            case 4:

                PageTitleBarBackground = userConfig.PageTitleBarBackground4;
                PageBackground = userConfig.PageBackground4;
                PageFontSize = userConfig.PageFontSize4;
                PageTitleForeground = userConfig.PageTitleForeground4;
                PageFormBackground = userConfig.PageFormBackground4;
                PageButtonBackground = userConfig.PageButtonBackground4;
                PageDataGridBackground = userConfig.PageDataGridBackground4;
                PageTabHeaderBackground = userConfig.PageTabHeaderBackground4;
                PageTabHeaderForeground = userConfig.PageTabHeaderForeground4;

                LeftMenuTabStyle = userConfig.LeftMenuTabStyle4;
                LeftMenuTabBackground = userConfig.LeftMenuTabBackground4;
                LeftMenuTabForeground = userConfig.LeftMenuTabForeground4;
                LeftMenuTabSelectionBackground = userConfig.LeftMenuTabSelectionBackground4;

                MainPageTopBackground = userConfig.MainPageTopBackground4;
                MainPageBottomBackground = userConfig.MainPageBottomBackground4;

                RoomStatusPageExpanderHeaderBackground = userConfig.RoomStatusPageExpanderHeaderBackground4;
                RoomStatusPageExpanderBodyBackground= userConfig.RoomStatusPageExpanderBodyBackground4;
                break;
        }
    }

    /// <summary>
    /// The backing field stays null until a value is set, and the getter substitutes 1.
    /// </summary>
    public int? SystemStyle { get => field ?? 1; set => SetProperty(ref field, value); }

    /// <summary>
    /// AllowNull lets callers assign null to this string, after which the getter returns the
    /// default again, because the fallback is computed on every read; with nothing stored,
    /// Color.FromArgb(240, 240, 240) passes through ColorTranslator.ToHtml and comes out as
    /// "#F0F0F0".
    /// </summary>
    [AllowNull]
    [MaybeNull]
    public string PageTitleBarBackground { get => field ?? ColorTranslator.ToHtml(Color.FromArgb(240, 240, 240)); set => SetProperty(ref field, value); }
    /// <summary>
    /// SetProperty compares against the stored field, not the getter's fallback. Assigning a string
    /// equal to the default while the field is null therefore still stores it and raises
    /// PropertyChanged.
    /// </summary>
    [AllowNull]
    [MaybeNull]
    public string PageBackground { get => field ?? ColorTranslator.ToHtml(Color.FromArgb(225, 229, 228)); set => SetProperty(ref field, value); }
    /// <summary>
    /// The font size defaults to 13 when unset; no range is checked on assignment.
    /// </summary>
    public int? PageFontSize { get => field ?? 13;  set => SetProperty(ref field, value); }
    [AllowNull]
    [MaybeNull]
    public string PageTitleForeground { get => field ?? ColorTranslator.ToHtml(Color.FromArgb(0, 0, 0)); set => SetProperty(ref field, value); }
    [AllowNull]
    [MaybeNull]
    public string PageFormBackground { get => field ?? ColorTranslator.ToHtml(Color.FromArgb(241, 241, 241)); set => SetProperty(ref field, value); }
    [AllowNull]
    [MaybeNull]
    public string PageButtonBackground { get => field ?? ColorTranslator.ToHtml(Color.FromArgb(201, 219, 230)); set => SetProperty(ref field, value); }
    [AllowNull]
    [MaybeNull]
    public string PageDataGridBackground { get => field ?? ColorTranslator.ToHtml(Color.FromArgb(255, 255, 255)); set => SetProperty(ref field, value); }
    [AllowNull]
    [MaybeNull]
    public string PageTabHeaderBackground { get => field ?? ColorTranslator.ToHtml(Color.FromArgb(0, 128, 0)); set => SetProperty(ref field, value); }
    [AllowNull]
    [MaybeNull]
    public string PageTabHeaderForeground { get => field ?? ColorTranslator.ToHtml(Color.FromArgb(103, 58, 183)); set => SetProperty(ref field, value); }

    /// <summary>
    /// Numbered like SystemStyle and defaulting to 1; this class only stores the value and does not
    /// interpret it.
    /// </summary>
    public int? LeftMenuTabStyle { get => field ?? 1; set => SetProperty(ref field, value); }
    [AllowNull]
    [MaybeNull]
    public string LeftMenuTabBackground { get => field ?? ColorTranslator.ToHtml(Color.FromArgb(24, 45, 96)); set => SetProperty(ref field, value); }
    [AllowNull]
    [MaybeNull]
    public string LeftMenuTabForeground { get => field ?? ColorTranslator.ToHtml(Color.FromArgb(255, 255, 255)); set => SetProperty(ref field, value); }
    [AllowNull]
    [MaybeNull]
    public string LeftMenuTabSelectionBackground { get => field ?? ColorTranslator.ToHtml(Color.FromArgb(214, 182, 108)); set => SetProperty(ref field, value); }

    /// <summary>
    /// The two main page defaults differ by one step per channel, (241, 241, 241) and (242, 242,
    /// 242), which come out as "#F1F1F1" and "#F2F2F2".
    /// </summary>
    [AllowNull]
    [MaybeNull]
    public string MainPageTopBackground { get => field ?? ColorTranslator.ToHtml(Color.FromArgb(241, 241, 241)); set => SetProperty(ref field, value); }
    [AllowNull]
    [MaybeNull]
    public string MainPageBottomBackground { get => field ?? ColorTranslator.ToHtml(Color.FromArgb(242, 242, 242)); set => SetProperty(ref field, value); }

    /// <summary>
    /// The room status expander defaults reuse the page title bar colour (240, 240, 240) and the
    /// data grid colour (255, 255, 255).
    /// </summary>
    [AllowNull]
    [MaybeNull]
    public string RoomStatusPageExpanderHeaderBackground { get => field ?? ColorTranslator.ToHtml(Color.FromArgb(240, 240, 240)); set => SetProperty(ref field, value); }
    [AllowNull]
    [MaybeNull]
    public string RoomStatusPageExpanderBodyBackground { get => field ?? ColorTranslator.ToHtml(Color.FromArgb(255, 255, 255)); set => SetProperty(ref field, value); }
}
