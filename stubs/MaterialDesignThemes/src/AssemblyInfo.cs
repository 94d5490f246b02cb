// Stand-in for the MaterialDesignThemes package (not served here): its XAML namespace maps to MaterialDesignThemes.Wpf.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]
