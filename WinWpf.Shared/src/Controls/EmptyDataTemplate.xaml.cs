/*
 * Shows an empty-list placeholder whose message, icon kind and icon size are dependency
 * properties. The icon defaults to the Cancel kind at 72 by 72. The message defaults to a
 * localized text that is looked up when the control is constructed.
 */
using Furion.Localization;
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace WinWpf.Shared.Controls;

/// <summary>
/// 空列表模板
/// </summary>
public partial class EmptyDataTemplate : UserControl
{
    public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(nameof(Message), typeof(string), typeof(EmptyDataTemplate));
    public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register(nameof(IconWidth), typeof(double), typeof(EmptyDataTemplate), new PropertyMetadata(72D));
    public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register(nameof(IconHeight), typeof(double), typeof(EmptyDataTemplate), new PropertyMetadata(72D));
    public static readonly DependencyProperty IconKindProperty = DependencyProperty.Register(nameof(IconKind), typeof(PackIconKind), typeof(EmptyDataTemplate), new PropertyMetadata(PackIconKind.Cancel));

    public EmptyDataTemplate()
    {
        // The default is assigned before InitializeComponent, so any Message value set in the
        // control's own markup is applied afterwards and wins.
        SetDefaultMessage();

        InitializeComponent();
    }

    /// <summary>
    /// Public so callers can reset Message to the localized default after changing it, for example
    /// after the language changes.
    /// </summary>
    public void SetDefaultMessage()
    {
        try
        {
            // The L.Text indexer returns the localized string for the key. Any exception from that
            // lookup leaves an empty message, so a failing lookup never makes the constructor
            // throw.
            Message = L.Text["暂无数据"]!.ToString();
        }
        catch (Exception)
        {
            Message = string.Empty;
        }
    }

    public string Message
    {
        get { return (string)GetValue(MessageProperty); }
        set { SetValue(MessageProperty, value); }
    }

    public double IconWidth
    {
        get { return (double)GetValue(IconWidthProperty); }
        set { SetValue(IconWidthProperty, value); }
    }

    public double IconHeight
    {
        get { return (double)GetValue(IconHeightProperty); }
        set { SetValue(IconHeightProperty, value); }
    }

    public PackIconKind IconKind
    {
        get { return (PackIconKind)GetValue(IconKindProperty); }
        set { SetValue(IconKindProperty, value); }
    }
}
