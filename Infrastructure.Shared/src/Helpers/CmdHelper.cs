using System.Diagnostics;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// 通过命令行执行命令：Windows 用 cmd.exe，其他系统用 /bin/sh
    /// </summary>
    public static class CmdHelper
    {
        /// <summary>
        /// 执行命令，可包含多行；返回标准输出和错误输出
        /// </summary>
        public static (string output, string error) ExecuteCmd(string command)
        {
            using var p = new Process
            {
                StartInfo =
                {
                    FileName = Environment.OSVersion.Platform == PlatformID.Win32NT ? "cmd.exe" : "/bin/sh",
                    Arguments = Environment.OSVersion.Platform == PlatformID.Win32NT ? "/Q" : "",
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                }
            };
            p.Start();
            p.StandardInput.WriteLine(command);
            p.StandardInput.WriteLine("exit");
            // 两个流同时读，避免缓冲区满时互相等待
            var error = p.StandardError.ReadToEndAsync();
            var output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return (output, error.Result);
        }
    }
}
