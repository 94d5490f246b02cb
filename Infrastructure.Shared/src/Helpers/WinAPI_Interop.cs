using Microsoft.Win32.SafeHandles;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// 服务（System 账户）在登录用户的会话中启动进程、取得用户令牌（wtsapi32/advapi32/userenv）
    /// </summary>
    public static class WinAPI_Interop
    {
        private const uint INVALID_SESSION_ID = 0xFFFFFFFF;
        private const uint CREATE_UNICODE_ENVIRONMENT = 0x00000400;
        private const uint CREATE_NEW_CONSOLE = 0x00000010;
        private const uint TOKEN_ALL_ACCESS = 0xF01FF;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
            public short wShowWindow, cbReserved2;
            public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_INFORMATION
        {
            public IntPtr hProcess, hThread;
            public int dwProcessId, dwThreadId;
        }

        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQueryUserToken(uint sessionId, out IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(IntPtr existingToken, uint desiredAccess, IntPtr tokenAttributes, int impersonationLevel, int tokenType, out IntPtr newToken);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool CreateEnvironmentBlock(out IntPtr environment, IntPtr token, bool inherit);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool DestroyEnvironmentBlock(IntPtr environment);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessAsUser(IntPtr token, string applicationName, string commandLine, IntPtr processAttributes, IntPtr threadAttributes,
            bool inheritHandles, uint creationFlags, IntPtr environment, string currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// 取得当前活动控制台会话的用户令牌
        /// </summary>
        public static bool TryGetActiveUserToken(out SafeAccessTokenHandle? token, out string error)
        {
            var sessionId = WTSGetActiveConsoleSessionId();
            if (sessionId == INVALID_SESSION_ID)
            {
                token = null;
                error = "No active console session.";
                return false;
            }
            return TryGetUserToken((int)sessionId, out token, out error);
        }

        /// <summary>
        /// 取得指定会话的用户令牌（主令牌）
        /// </summary>
        public static bool TryGetUserToken(int sessionId, out SafeAccessTokenHandle? token, out string error)
        {
            token = null;
            if (!WTSQueryUserToken((uint)sessionId, out var userToken))
            {
                error = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                return false;
            }
            try
            {
                // SecurityImpersonation = 2, TokenPrimary = 1
                if (!DuplicateTokenEx(userToken, TOKEN_ALL_ACCESS, IntPtr.Zero, 2, 1, out var primaryToken))
                {
                    error = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                    return false;
                }
                token = new SafeAccessTokenHandle(primaryToken);
                error = string.Empty;
                return true;
            }
            finally
            {
                CloseHandle(userToken);
            }
        }

        /// <summary>
        /// 在当前活动会话中以登录用户身份启动进程
        /// </summary>
        public static bool CreateProcess(string applicationName, string? arguments, out string? errMsg)
        {
            if (!TryGetActiveUserToken(out var token, out var error) || token == null)
            {
                errMsg = error;
                return false;
            }
            using (token)
            {
                var environment = IntPtr.Zero;
                try
                {
                    if (!CreateEnvironmentBlock(out environment, token.DangerousGetHandle(), false))
                    {
                        errMsg = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                        return false;
                    }
                    var startupInfo = new STARTUPINFO { cb = Marshal.SizeOf<STARTUPINFO>(), lpDesktop = @"winsta0\default" };
                    var commandLine = $"\"{applicationName}\" {arguments}";
                    if (!CreateProcessAsUser(token.DangerousGetHandle(), applicationName, commandLine, IntPtr.Zero, IntPtr.Zero, false,
                            CREATE_UNICODE_ENVIRONMENT | CREATE_NEW_CONSOLE, environment, null, ref startupInfo, out var processInformation))
                    {
                        errMsg = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                        return false;
                    }
                    CloseHandle(processInformation.hThread);
                    CloseHandle(processInformation.hProcess);
                    errMsg = null;
                    return true;
                }
                finally
                {
                    if (environment != IntPtr.Zero)
                    {
                        DestroyEnvironmentBlock(environment);
                    }
                }
            }
        }
    }
}
