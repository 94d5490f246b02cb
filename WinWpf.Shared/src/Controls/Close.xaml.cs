/*
 * A close button control with bindable Command and CommandParameter dependency properties. Its
 * click handler closes the hosting window itself only when no command is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WinWpf.Shared.Controls;

/// <summary>
/// Interaction logic for Close.xaml
/// </summary>
public partial class Close : UserControl
{
    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(Close));
    public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(Close));

    public Close()
    {
        InitializeComponent();
    }

    public ICommand Command
    {
        get
        {
            return (ICommand)GetValue(CommandProperty);
        }
        set
        {
            SetValue(CommandProperty, value);
        }
    }

    public object CommandParameter
    {
        get
        {
            return GetValue(CommandParameterProperty);
        }
        set
        {
            SetValue(CommandParameterProperty, value);
        }
    }

    private void Close_Onclick(object sender, RoutedEventArgs e)
    {
        // With a Command set, the click does nothing here. Otherwise Window.GetWindow finds the
        // window that holds the sender, and if the sender is in no window the null-conditional
        // skips Close.
        if (Command == null)
            Window.GetWindow(sender as DependencyObject)?.Close();
    }
}
