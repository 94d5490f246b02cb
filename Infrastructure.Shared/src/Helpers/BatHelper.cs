namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// 批处理文件辅助
    /// </summary>
    public static class BatHelper
    {
        /// <summary>
        /// 批处理开头：没有管理员权限时以管理员身份重新运行本批处理
        /// </summary>
        public static string GetAdminAccessCmd()
        {
            return "@echo off\r\n"
                + "fltmc >nul 2>&1 || (powershell -NoProfile -Command \"Start-Process -Verb RunAs -FilePath '%~f0'\" & exit /b)\r\n"
                + "cd /d \"%~dp0\"\r\n";
        }
    }
}
