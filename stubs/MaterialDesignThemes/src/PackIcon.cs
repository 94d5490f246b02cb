// Stand-in for MaterialDesignThemes' PackIcon (package not served here): the icon art is a blank
// placeholder of the icon's size; only the kinds the client names are listed.
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf;

public enum PackIconKind
{
    Close,
    Cancel,
    InformationOutline,
    Alert,
    Error,
    WarningOutline,
    HelpCircleOutline,
}

public class PackIcon : Control
{
    public static readonly DependencyProperty KindProperty =
        DependencyProperty.Register(nameof(Kind), typeof(PackIconKind), typeof(PackIcon));

    public PackIconKind Kind
    {
        get => (PackIconKind)GetValue(KindProperty);
        set => SetValue(KindProperty, value);
    }

    public PackIcon()
    {
        Width = 16;
        Height = 16;
    }
}
