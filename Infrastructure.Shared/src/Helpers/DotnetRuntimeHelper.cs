using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// 安装时的运行日志、解压和运行环境信息
    /// </summary>
    public class DotnetRuntimeHelper
    {
        /// <summary>
        /// 运行日志
        /// </summary>
        public StringBuilder RuntimeLog { get; } = new();

        /// <summary>
        /// 把运行日志追加到文件
        /// </summary>
        public void SaveRuntimeLog(string path)
        {
            var dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            File.AppendAllText(path, $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}]{Environment.NewLine}{RuntimeLog}{Environment.NewLine}");
        }

        /// <summary>
        /// 用 7zr.exe 把 7z 文件解压到目标目录（覆盖已有文件），成功返回 true
        /// </summary>
        /// <param name="_7zrPath">7zr.exe 路径</param>
        /// <param name="_7zFile">7z 文件</param>
        /// <param name="targetDir">目标目录</param>
        /// <param name="otherArgs">附加参数，如 " -xr!7zr.exe"</param>
        public bool Extract7ZFile(string _7zrPath, string _7zFile, string targetDir, string otherArgs)
        {
            using var p = Process.Start(new ProcessStartInfo(_7zrPath, $"x \"{_7zFile}\" -o\"{targetDir}\" -y{otherArgs}")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            var error = p.StandardError.ReadToEndAsync();
            RuntimeLog.AppendLine(p.StandardOutput.ReadToEnd());
            p.WaitForExit();
            RuntimeLog.AppendLine(error.Result);
            return p.ExitCode == 0;
        }

        /// <summary>
        /// .NET 运行环境信息
        /// </summary>
        public static string GetRuntimeInfo()
        {
            return $"Framework: {RuntimeInformation.FrameworkDescription}; OS: {RuntimeInformation.OSDescription}; "
                + $"OS Architecture: {RuntimeInformation.OSArchitecture}; Process Architecture: {RuntimeInformation.ProcessArchitecture}; "
                + $"Runtime Directory: {RuntimeEnvironment.GetRuntimeDirectory()}";
        }
    }
}
