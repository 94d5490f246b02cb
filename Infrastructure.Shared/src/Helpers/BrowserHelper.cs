using System;
using System.Diagnostics;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// 用默认浏览器打开网址
    /// </summary>
    public static class BrowserHelper
    {
        /// <summary>
        /// 打开网址，成功返回 null，失败返回异常
        /// </summary>
        public static Exception Open(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }
    }
}
