/*
 * Keeps a tray icon together with its view model and main window, and releases them exactly once.
 * InitializeComponent only records the main view. Dispose disposes and detaches the view model,
 * hides and disposes the icon, and clears the shared static Instance. A flag makes later Dispose
 * calls return without doing anything.
 */
using Furion.DependencyInjection;
using WinWpf.Shared.ViewModels.Base;

namespace WinWpf.Shared.Views.Base;

public abstract class NotifyIconViewBase : ITransient, IPrivateDependency
{
    private bool _isDispose;
    public static NotifyIconViewBase? Instance { get; set; }
    public NotifyIconViewModelBase? ViewModel { get; set; }

    public T? AS<T>() where T : NotifyIconViewBase => this as T;

    public System.Windows.Forms.NotifyIcon NotifyIcon { get; set; } = new System.Windows.Forms.NotifyIcon();

    public ViewBase? MainView { get; set; }

    /// <summary>
    /// 初始化组件
    /// </summary>
    public virtual void InitializeComponent(ViewBase mainView)
    {
        MainView = mainView;
    }

    public virtual void Dispose()
    {
        if (_isDispose) return;
        if (ViewModel is not null)
        {
            ViewModel.Dispose();
            ViewModel.WeakReferenceView = null;
            ViewModel = null;
        }
        MainView = null;
        // Hiding the icon before disposing it takes it out of the notification area straight away.
        NotifyIcon.Visible = false;
        NotifyIcon.Dispose();
        NotifyIcon = null!;
        // Instance is static, so clearing it here clears it for every caller.
        Instance = null;
        _isDispose = true;
    }
}
