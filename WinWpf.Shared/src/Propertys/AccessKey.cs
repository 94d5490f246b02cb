/*
 * Attached properties that turn a command source's command into a window-level keyboard shortcut.
 * Setting Key, Gesture or HotKey stores the value in the element's Tag and subscribes a Loaded
 * handler. On load, that handler reads Tag back, finds the containing window and adds a KeyBinding
 * carrying the element's Command, parameter and target. For HotKey it instead hands the element to
 * a ViewBase window's KeyCommands. All three share Tag, so each handler sees whichever value was
 * stored last.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using WinWpf.Shared.Views.Base;

namespace WinWpf.Shared.Propertys;

public class AccessKey
{
    public static readonly DependencyProperty KeyProperty
        = DependencyProperty.RegisterAttached(
            "Key",
            typeof(Key),
            typeof(AccessKey),
            new(Key.None,
                static (s, e) =>
                {
                    if (s is FrameworkElement f && e.NewValue is Key k)
                    {
                        // Tag holds the key until Loaded, because the window is only reachable
                        // once the element is in the tree. Any earlier Tag value is overwritten,
                        // and each change adds another Loaded subscription.
                        f.Tag = k;
                        f.Loaded += RegisterKey;
                    }
                }));

    public static Key GetKey(DependencyObject obj) => (Key)obj.GetValue(KeyProperty);
    public static void SetKey(DependencyObject obj, Key value) => obj.SetValue(KeyProperty, value);

    static void RegisterKey(object sender, RoutedEventArgs e)
    {
        // Any failed check returns silently: the sender must be an ICommandSource, Tag must still
        // hold a Key, and the element must sit in a Window. The pattern on the new KeyBinding only
        // names it and always matches.
        if (sender is not ICommandSource source
               || ((FrameworkElement)sender).Tag is not Key key
               || Window.GetWindow(sender as DependencyObject) is not { } target
               || new KeyBinding()
               {
                   Key = key,
                   Command = source.Command,
                   CommandParameter = source.CommandParameter,
                   CommandTarget = source.CommandTarget
               } is not { } binding)
            return;
        target.InputBindings.Add(binding);
    }

    public static readonly DependencyProperty GestureProperty
        = DependencyProperty.RegisterAttached(
            "Gesture",
            typeof(string),
            typeof(AccessKey),
            new(default(string),
                static (s, e) =>
                {
                    if (s is FrameworkElement f && e.NewValue is string k)
                    {
                        f.Tag = k;
                        f.Loaded += RegisterGesture;
                    }
                }));

    public static string? GetGesture(DependencyObject obj) => (string?)obj.GetValue(GestureProperty);
    public static void SetGesture(DependencyObject obj, string? value) => obj.SetValue(GestureProperty, value);

    static void RegisterGesture(object sender, RoutedEventArgs e)
    {
        if (sender is not ICommandSource source
               || ((FrameworkElement)sender).Tag is not string gestureText
               || new KeyGestureConverter().ConvertFrom(null, CultureInfo.CurrentUICulture, gestureText) is not KeyGesture gesture
               || Window.GetWindow(sender as DependencyObject) is not { } target
               || new KeyBinding(source.Command, gesture)
               {
                   CommandParameter = source.CommandParameter,
                   CommandTarget = source.CommandTarget
               } is not { } binding)
            return;
        target.InputBindings.Add(binding);
    }

    public static readonly DependencyProperty HotKeyProperty
        = DependencyProperty.RegisterAttached(
            "HotKey",
            typeof(Key),
            typeof(AccessKey),
            new(Key.None,
                static (s, e) =>
                {
                    if (s is FrameworkElement f && e.NewValue is Key k)
                    {
                        f.Tag = k;
                        f.Loaded += RegisterHotKey;
                    }
                }));

    public static Key GetHotKey(DependencyObject obj) => (Key)obj.GetValue(HotKeyProperty);
    public static void SetHotKey(DependencyObject obj, Key value) => obj.SetValue(HotKeyProperty, value);

    static void RegisterHotKey(object sender, RoutedEventArgs e)
    {
        if (sender is not ICommandSource source
        || ((FrameworkElement)sender).Tag is not Key key)
            return;
        // Hot keys need a ViewBase window and are kept in its KeyCommands by key instead of in the
        // window's InputBindings.
        if (Window.GetWindow(sender as DependencyObject) is not ViewBase target)
            return;
        target.KeyCommands.TryAdd(key, source);
    }
}
