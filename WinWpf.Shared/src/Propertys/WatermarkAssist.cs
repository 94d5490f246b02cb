/*
 * Shows placeholder text inside an empty TextBox by writing the watermark into its Text, with a
 * gray foreground and a transparent background, and clears it on focus. The Watermark property's
 * change handler adds or removes the focus handlers. The real background is kept in Tag between
 * UpdateWatermark and RemoveWatermark.
 */
using Infrastructure.Shared.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WinWpf.Shared.Propertys;

public class WatermarkAssist : DependencyObject
{
    public static readonly DependencyProperty WatermarkProperty =
        DependencyProperty.RegisterAttached("Watermark", typeof(string), typeof(WatermarkAssist), new FrameworkPropertyMetadata(string.Empty, IsWatermarkEnabledChanged));

    public static string GetWatermark(DependencyObject obj)
    {
        return (string)obj.GetValue(WatermarkProperty);
    }

    public static void SetWatermark(DependencyObject obj, string value)
    {
        obj.SetValue(WatermarkProperty, value);
    }

    private static void IsWatermarkEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not TextBox textBox) return;
        // An empty or null watermark unsubscribes the focus handlers and clears any shown
        // placeholder.
        if (e.NewValue.IsNotEmptyOrNull())
        {
            textBox.GotFocus += TextBox_GotFocus;
            textBox.LostFocus += TextBox_LostFocus;
            UpdateWatermark(textBox);
        }
        else
        {
            textBox.GotFocus -= TextBox_GotFocus;
            textBox.LostFocus -= TextBox_LostFocus;
            RemoveWatermark(textBox);
        }
    }

    private static void TextBox_GotFocus(object sender, RoutedEventArgs e)
    {
        if (sender is not TextBox textBox) return;
        RemoveWatermark(textBox);
    }

    private static void TextBox_LostFocus(object sender, RoutedEventArgs e)
    {
        if (sender is not TextBox textBox) return;
        UpdateWatermark(textBox);
    }

    private static void UpdateWatermark(TextBox textBox)
    {
        if (string.IsNullOrEmpty(textBox.Text))
        {
            // The real background is saved to Tag so that RemoveWatermark can restore it; this
            // overwrites whatever Tag held.
            textBox.Tag = textBox.Background;
            textBox.Background = Brushes.Transparent;
            textBox.Foreground = Brushes.Gray;
            textBox.Text = GetWatermark(textBox);
        }
    }

    private static void RemoveWatermark(TextBox textBox)
    {
        // A placeholder is recognized only by Text equal to the watermark, so typed text that
        // matches it is also cleared. The foreground is reset to black rather than to its earlier
        // value.
        if (textBox.Text == GetWatermark(textBox))
        {
            textBox.Text = string.Empty;
            textBox.Background = (Brush)textBox.Tag;
            textBox.Foreground = Brushes.Black;
        }
    }
}
