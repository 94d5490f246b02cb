/*
 * Logs exceptions thrown on Windows Forms UI threads through Serilog and shows them in a native
 * message box, then calls the base class's registration with true and null. With a debugger
 * attached, the box shows the message, stack trace and source; otherwise it shows the full
 * exception text. If reporting fails, a fatal-error notice is logged and shown instead.
 */
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Infrastructure.Shared.MessageBoxs;
using Infrastructure.Shared.UnhandledExceptions;
using Serilog;

namespace Winform.Base.Shared.UnhandledExceptions;

public class HandleUnhandledException : UnhandledExceptionBase
{
    public static void RegisteredUnhandledExceptionHandle()
    {
        // CatchException mode sends UI-thread exceptions to ThreadException, and it must be set
        // before the first form is created, or the call throws.
        Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
        Application.ThreadException += App_DispatcherUnhandledException;
        new HandleUnhandledException().RegisteredUnhandledExceptionHandle(true, null);
    }

    public static void App_DispatcherUnhandledException(object sender, ThreadExceptionEventArgs e)
    {
        try
        {
            Log.Error("捕获未处理异常:" + e.Exception?.ToString());
            if (Debugger.IsAttached)
                MessageBoxNative.Show("捕获未处理异常:" + e.Exception.Message + e.Exception.StackTrace + e.Exception.Source,
                    "DispatcherUnhandledException", MessageBoxNativeButton.OK, MessageBoxNativeImage.Error, true);
            else
                MessageBoxNative.Show(e.Exception.ToString(), "DispatcherUnhandledException",
                    MessageBoxNativeButton.OK, MessageBoxNativeImage.Error, true);
        }
        catch (Exception exception)
        {
            // Only the message, stack trace and source of the reporting failure are logged here;
            // the original exception was logged above if that line completed.
            Log.Error("程序发生致命错误，将终止！" + exception.Message + exception.StackTrace + exception.Source);
            MessageBoxNative.Show("程序发生致命错误，将终止！", "DispatcherUnhandledException",
                MessageBoxNativeButton.OK, MessageBoxNativeImage.Error, true);
        }
    }
}
