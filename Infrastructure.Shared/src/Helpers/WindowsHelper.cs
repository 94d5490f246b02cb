using System.Diagnostics;
using System.Security.Principal;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// Windows 用户权限
    /// </summary>
    public static class WindowsHelper
    {
        /// <summary>
        /// 当前用户是否为管理员
        /// </summary>
        public static bool IsAdministrator()
        {
            using var identity = WindowsIdentity.GetCurrent();
            return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// 以管理员身份重新启动当前程序
        /// </summary>
        public static void RunAsAdmin()
        {
            Process.Start(new ProcessStartInfo(ProcessHelper.GetCurrentProcessFileName())
            {
                UseShellExecute = true,
                Verb = "runas",
            });
        }
    }
}
