// Stand-in for the visual-tree helper of MaterialDesignThemes.Wpf.Helpers (package not served here):
// every descendant of a given type.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf.Helpers;

public static class VisualTreeExtensions
{
    public static IEnumerable<T> FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
    {
        if (parent == null) yield break;
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T found) yield return found;
            foreach (var inner in FindVisualChild<T>(child)) yield return inner;
        }
    }
}
