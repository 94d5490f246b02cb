/*
 * Logs process-wide unhandled exceptions and unobserved task faults through Serilog and, while
 * ShowMessageBox is true, also shows them in a native message box. Both handlers read the static
 * settings written by RegisteredUnhandledExceptionHandle. Only the task handler consults
 * IgnoreMsgs, through IgnoreException.
 */
using Infrastructure.Shared.MessageBoxs;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;

namespace Infrastructure.Shared.UnhandledExceptions
{
    public class UnhandledExceptionBase
    {
        public static bool ShowMessageBox { get; set; } = true;
        /// <summary>
        /// 消息框显示排除内容
        /// </summary>
        public static List<string>? IgnoreMsgs { get; set; } = null;
        /// <summary>
        /// 当前线程域未捕获异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void CurrentDomain_UnhandledException(object? sender, UnhandledExceptionEventArgs e)
        {
            var sb = new StringBuilder();
            // The header line is added only when the runtime reports the exception as terminating
            // the process.
            if (e.IsTerminating)
            {
                sb.Append("CurrentDomain_UnhandledException\r\n");
            }
            sb.Append("Unhandled Exception：");
            if (e.ExceptionObject is Exception ex)
            {
                sb.Append(ex?.ToString() + ex?.InnerException?.ToString());
            }
            else
            {
                sb.Append(e.ExceptionObject);
            }
            Log.Error(sb.ToString());
            if (ShowMessageBox)
            {
                MessageBoxNative.Show(sb.ToString(), "CurrentDomainUnhandledException", MessageBoxNativeButton.OK, MessageBoxNativeImage.Error, true);
            }
        }
        /// <summary>
        /// Task未捕获异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void TaskScheduler_UnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
        {
            // The exception is marked observed before the ignore check, so even ignored exceptions
            // count as handled.
            e.SetObserved();
            if (IgnoreException(e.Exception)) { return; }
            var sb = new StringBuilder();
            sb.Append("Unobserved Task Exception：" + e.Exception?.ToString() + Environment.NewLine);
            foreach (var item in e.Exception.InnerExceptions)
            {
                // Environment.StackTrace is the stack of the thread running this handler, not of
                // the faulted task.
                sb.Append(item?.ToString() + Environment.StackTrace + Environment.NewLine);
            }
            Log.Error(sb.ToString());
            if (ShowMessageBox)
            {
                // Without a debugger only the short message is shown, while the full text is still
                // logged above.
                if (Debugger.IsAttached)
                {
                    MessageBoxNative.Show(sb.ToString(), "UnobservedTaskException", MessageBoxNativeButton.OK, MessageBoxNativeImage.Error, true);
                }
                else
                {
                    MessageBoxNative.Show(e.Exception.Message, "UnobservedTaskException", MessageBoxNativeButton.OK, MessageBoxNativeImage.Error, true);
                }
            }
        }
        /// <summary>
        /// 异常处理忽略
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool IgnoreException(Exception? e)
        {
            // A null list ignores nothing, and an empty list also falls through to false.
            if (IgnoreMsgs is null) { return false; }

            foreach (var item in IgnoreMsgs)
            {
                // The match is a case-insensitive substring test on the message and stack trace of
                // the exception and its direct inner exception. For example, an entry "timeout"
                // matches the message "Operation Timeout" and returns true at the first hit.
                if (e.Message.Contains(item, StringComparison.OrdinalIgnoreCase)
                    || e.StackTrace?.Contains(item, StringComparison.OrdinalIgnoreCase) == true
                    || e.InnerException?.Message.Contains(item, StringComparison.OrdinalIgnoreCase) == true
                    || e.InnerException?.StackTrace?.Contains(item, StringComparison.OrdinalIgnoreCase) == true
                    )
                { return true; }
            }

            return false;
        }
    }
}
