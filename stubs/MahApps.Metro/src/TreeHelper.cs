// Stand-in for MahApps.Metro's TreeHelper (package not served here): finds a named child in the visual tree.
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro.Controls;

public static class TreeHelper
{
    /// <summary>
    /// First descendant of type T whose Name is childName (any T when childName is empty), depth first.
    /// </summary>
    public static T FindChild<T>(this DependencyObject parent, string childName) where T : DependencyObject
    {
        if (parent == null) return null;
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T found && (string.IsNullOrEmpty(childName) || (child as FrameworkElement)?.Name == childName))
            {
                return found;
            }

            var inner = FindChild<T>(child, childName);
            if (inner != null) return inner;
        }

        return null;
    }
}
