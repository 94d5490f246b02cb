using System.Diagnostics;
using System.Windows.Threading;
using Infrastructure.Shared.MessageBoxs;
using Infrastructure.Shared.UnhandledExceptions;
using Serilog;

namespace WinWpf.Base.Shared.UnhandledExceptions;

/// <summary>
/// WPF 界面线程未处理异常：记录日志并弹出错误框（WinForms 版见 Winform.Base.Shared）
/// </summary>
public class HandleUnhandledException : UnhandledExceptionBase
{
    public static void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        try
        {
            // 已处理，程序继续运行
            e.Handled = true;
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
            Log.Error("程序发生致命错误，将终止！" + exception.Message + exception.StackTrace + exception.Source);
            MessageBoxNative.Show("程序发生致命错误，将终止！", "DispatcherUnhandledException",
                MessageBoxNativeButton.OK, MessageBoxNativeImage.Error, true);
        }
    }
}
