/*
 * Keeps one splash window in a static Instance. Program.RunAsUi shows it before the host starts,
 * and App.OnStartup closes it once the login window is up.
 */
using ObdaNo.Client.Setups;
using System.Threading;
using System.Windows;

namespace ObdaNo.Client.Views;

/// <summary>
/// LoadingView.xaml 的交互逻辑
/// </summary>
public partial class LoadingView : Window
{
    public static LoadingView? Instance { get; set; }

    public LoadingView()
    {
        InitializeComponent();
    }

    public static void ShowView()
    {
        try
        {
            // WPF windows need an STA thread, so the current thread is switched to STA before the
            // window is created. Any failure ends the process.
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                Thread.CurrentThread.SetApartmentState(ApartmentState.Unknown);
                Thread.CurrentThread.SetApartmentState(ApartmentState.STA);
            }
            Instance = new LoadingView();
            Instance.Show();
        }
        catch (Exception ex)
        {
            App.ShowErrorAndExitApp(ex);
        }
    }

    public static void CloseView()
    {
        Instance?.Close();
        // Clearing Instance makes a second CloseView do nothing.
        Instance = null;
    }
}
