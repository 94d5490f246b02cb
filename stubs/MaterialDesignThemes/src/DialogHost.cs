// Stand-in for MaterialDesignThemes' DialogHost (package not served here): a ContentControl that shows
// dialog content over its own content until CloseDialogCommand closes it with a parameter.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf;

public class DialogHost : ContentControl
{
    /// <summary>
    /// Closes the open dialog of the host it reaches; the parameter is the dialog's result.
    /// </summary>
    public static readonly RoutedCommand CloseDialogCommand = new();

    public static readonly DependencyProperty OverlayBackgroundProperty =
        DependencyProperty.Register(nameof(OverlayBackground), typeof(Brush), typeof(DialogHost));

    public static readonly DependencyProperty DialogBackgroundProperty =
        DependencyProperty.Register(nameof(DialogBackground), typeof(Brush), typeof(DialogHost));

    public static readonly DependencyProperty DialogContentProperty =
        DependencyProperty.Register(nameof(DialogContent), typeof(object), typeof(DialogHost));

    public static readonly DependencyProperty IsOpenProperty =
        DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(DialogHost));

    /// <summary>
    /// CloseDialogCommand.Execute(parameter, null) routes from the focused element; when focus is
    /// outside any host, its window closes the host that opened last.
    /// </summary>
    private static DialogHost _lastOpened;
    private TaskCompletionSource<object> _closing;

    static DialogHost()
    {
        // Plain template: the content, and over it the overlay holding the dialog while open.
        var grid = new FrameworkElementFactory(typeof(Grid));
        grid.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
        var overlay = new FrameworkElementFactory(typeof(Border));
        overlay.SetBinding(Border.BackgroundProperty, new System.Windows.Data.Binding(nameof(OverlayBackground)) { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent });
        overlay.SetBinding(VisibilityProperty, new System.Windows.Data.Binding(nameof(IsOpen)) { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent, Converter = new BooleanToVisibilityConverter() });
        var dialog = new FrameworkElementFactory(typeof(Border));
        dialog.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
        dialog.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
        dialog.SetBinding(Border.BackgroundProperty, new System.Windows.Data.Binding(nameof(DialogBackground)) { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent });
        var dialogPresenter = new FrameworkElementFactory(typeof(ContentPresenter));
        dialogPresenter.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding(nameof(DialogContent)) { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent });
        dialog.AppendChild(dialogPresenter);
        overlay.AppendChild(dialog);
        grid.AppendChild(overlay);
        // Own style key: ContentControl's theme style would otherwise replace the template below.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogHost), new FrameworkPropertyMetadata(typeof(DialogHost)));
        TemplateProperty.OverrideMetadata(typeof(DialogHost), new FrameworkPropertyMetadata(new ControlTemplate(typeof(DialogHost)) { VisualTree = grid }));
        CommandManager.RegisterClassCommandBinding(typeof(DialogHost), new CommandBinding(CloseDialogCommand, (s, e) => ((DialogHost)s).Close(e.Parameter)));
        CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(CloseDialogCommand, (_, e) => _lastOpened?.Close(e.Parameter)));
    }

    public Brush OverlayBackground
    {
        get => (Brush)GetValue(OverlayBackgroundProperty);
        set => SetValue(OverlayBackgroundProperty, value);
    }

    public Brush DialogBackground
    {
        get => (Brush)GetValue(DialogBackgroundProperty);
        set => SetValue(DialogBackgroundProperty, value);
    }

    public object DialogContent
    {
        get => GetValue(DialogContentProperty);
        set => SetValue(DialogContentProperty, value);
    }

    public bool IsOpen
    {
        get => (bool)GetValue(IsOpenProperty);
        private set => SetValue(IsOpenProperty, value);
    }

    /// <summary>
    /// Shows the content as this host's dialog; the task ends with the parameter it is closed with.
    /// </summary>
    public Task<object> ShowDialog(object content)
    {
        _closing?.TrySetResult(null);
        _closing = new TaskCompletionSource<object>();
        DialogContent = content;
        IsOpen = true;
        _lastOpened = this;
        return _closing.Task;
    }

    /// <summary>
    /// Closes the open dialog with the given result.
    /// </summary>
    public void Close(object parameter)
    {
        if (!IsOpen) return;
        IsOpen = false;
        DialogContent = null;
        var closing = _closing;
        _closing = null;
        closing?.TrySetResult(parameter);
    }
}
