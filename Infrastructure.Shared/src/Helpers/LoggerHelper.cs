/*
 * Builds the process-wide Serilog logger that writes each log level to its own daily rolling text
 * file. An optional callback configures the logger configuration first; without it the minimum
 * level is Debug. It records the chosen folder in LoggerPath, assigns the result to the static
 * Log.Logger so later static Log calls use it, and also returns it.
 */
using Serilog;
using Serilog.Core;
using System.Text;


namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// Holds the log folder shared with the rest of the program and the setup of the global logger.
    /// </summary>
    public class LoggerHelper
    {
        /// <summary>
        /// 日志文件储存根目录
        /// </summary>
        public static string? LoggerPath { get; set; }

        /// <summary>
        /// 初始化日志类
        /// <para>Verbose => Trace,Debug,Information,Warning,Error,Fatal</para>
        /// </summary>
        /// <param name="config"></param>
        /// <param name="path">日志储存根目录地址(默认为程序运行目录下面的Logs文件夹)</param>
        /// <returns></returns>
        public static ILogger InitLogger(Action<LoggerConfiguration>? config = null, string? path = null)
        {
            LoggerConfiguration loggerConfiguration = new();
            // Serilog's own default minimum is Information, so a callback that does not set a
            // level drops Debug events. Even with the Debug default, Verbose events are dropped
            // and Verbose.txt stays empty.
            if (config == null)
                // 默认开启Debug及以上级别的日志
                loggerConfiguration.MinimumLevel.Debug();
            else
                config(loggerConfiguration);
            // 设置文件储存根目录
            LoggerPath = path ?? Path.Combine(AppContext.BaseDirectory, "logs") + Path.DirectorySeparatorChar;
            // Replaces the global static logger. Enrich.FromLogContext attaches properties that
            // are pushed through LogContext to each event.
            Log.Logger = loggerConfiguration
                .Enrich.FromLogContext()
            .WriteTo.Logger(l => l.Filter.ByIncludingOnly(e => e.Level == Serilog.Events.LogEventLevel.Debug).WriteTo.File(
                         path: LoggerPath + "Debug.txt",
                         rollingInterval: RollingInterval.Day,
                         fileSizeLimitBytes: 1024000,
                         rollOnFileSizeLimit: true,
                         retainedFileCountLimit: 31,
                         encoding: Encoding.UTF8,
                         outputTemplate: "[{Timestamp:yyyy-MM-dd HH:mm:ss:fff}] [{Level:u3}] [{SourceContext:l}] {Message:lj}{NewLine}{NewLine}{Exception}"))
            .WriteTo.Logger(c => c.Filter.ByIncludingOnly(x => x.Level == Serilog.Events.LogEventLevel.Error).WriteTo.File(
                         path: LoggerPath + "Error.txt",
                         rollingInterval: RollingInterval.Day,
                         fileSizeLimitBytes: 1024000,
                         rollOnFileSizeLimit: true,
                         retainedFileCountLimit: 31,
                         encoding: Encoding.UTF8,
                         outputTemplate: "[{Timestamp:yyyy-MM-dd HH:mm:ss:fff}] [{Level:u3}] [{SourceContext:l}] {Message:lj}{NewLine}{NewLine}{Exception}"))
            .WriteTo.Logger(i => i.Filter.ByIncludingOnly(x => x.Level == Serilog.Events.LogEventLevel.Information).WriteTo.File(
                         path: LoggerPath + "Information.txt",
                         rollingInterval: RollingInterval.Day,
                         fileSizeLimitBytes: 1024000,
                         rollOnFileSizeLimit: true,
                         retainedFileCountLimit: 31,
                         encoding: Encoding.UTF8,
                         outputTemplate: "[{Timestamp:yyyy-MM-dd HH:mm:ss:fff}] [{Level:u3}] [{SourceContext:l}] {Message:lj}{NewLine}{NewLine}{Exception}"))
            .WriteTo.Logger(w => w.Filter.ByIncludingOnly(x => x.Level == Serilog.Events.LogEventLevel.Warning).WriteTo.File(
                         path: LoggerPath + "Warning.txt",
                         rollingInterval: RollingInterval.Day,
                         fileSizeLimitBytes: 1024000,
                         rollOnFileSizeLimit: true,
                         retainedFileCountLimit: 31,
                         encoding: Encoding.UTF8,
                         outputTemplate: "[{Timestamp:yyyy-MM-dd HH:mm:ss:fff}] [{Level:u3}] [{SourceContext:l}] {Message:lj}{NewLine}{NewLine}{Exception}"))
            .WriteTo.Logger(f => f.Filter.ByIncludingOnly(x => x.Level == Serilog.Events.LogEventLevel.Fatal).WriteTo.File(
                         path: LoggerPath + "Fatal.txt",
                         rollingInterval: RollingInterval.Day,
                         fileSizeLimitBytes: 1024000,
                         rollOnFileSizeLimit: true,
                         retainedFileCountLimit: 31,
                         encoding: Encoding.UTF8,
                         outputTemplate: "[{Timestamp:yyyy-MM-dd HH:mm:ss:fff}] [{Level:u3}] [{SourceContext:l}] {Message:lj}{NewLine}{NewLine}{Exception}"))
            .WriteTo.Logger(v => v.Filter.ByIncludingOnly(x => x.Level == Serilog.Events.LogEventLevel.Verbose).WriteTo.File(
                         path: LoggerPath + "Verbose.txt",
                         rollingInterval: RollingInterval.Day,
                         fileSizeLimitBytes: 1024000,
                         rollOnFileSizeLimit: true,
                         retainedFileCountLimit: 31,
                         encoding: Encoding.UTF8,
                         outputTemplate: "[{Timestamp:yyyy-MM-dd HH:mm:ss:fff}] [{Level:u3}] [{SourceContext:l}] {Message:lj}{NewLine}{NewLine}{Exception}"))
            .CreateLogger();

            return Log.Logger;
        }
    }
}
