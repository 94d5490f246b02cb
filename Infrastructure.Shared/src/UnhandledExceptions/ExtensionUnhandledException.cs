/*
 * Provides a chainable extension that writes the message-box settings into
 * UnhandledExceptionBase's static properties. It then subscribes that class's two static handlers
 * to the runtime's unobserved-task and unhandled-exception events, and returns the receiver
 * unchanged.
 */
using Infrastructure.Shared.MessageBoxs;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Infrastructure.Shared.UnhandledExceptions
{
    public static class ExtensionUnhandledException
    {
        /// <summary>
        /// 注册捕获未知异常
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="showMessageBox">是否显示消息框</param>
        /// <param name="ignoreMsgs">消息框排除消息</param>
        /// <returns></returns>
        public static T RegisteredUnhandledExceptionHandle<T>(
            this T obj,
            bool showMessageBox = true,
            List<string>? ignoreMsgs = null)
        {
            // The settings are static and shared, so a later call overwrites them, and each call
            // adds one more subscription to both events.
            UnhandledExceptionBase.ShowMessageBox = showMessageBox;
            UnhandledExceptionBase.IgnoreMsgs = ignoreMsgs;
            TaskScheduler.UnobservedTaskException += UnhandledExceptionBase.TaskScheduler_UnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionBase.CurrentDomain_UnhandledException;
            return obj;
        }
    }
}
