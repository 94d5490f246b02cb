/*
 * Lets one running instance send a text string to other running instances of the same executable
 * through the Windows WM_COPYDATA message. The sender finds the other instances by the current
 * process name, brings each one's main window forward, and copies the UTF-16 string into unmanaged
 * memory for the call. The receiving window's handler passes the message lParam to
 * GetMessageFromOtherProcess to read the string back. Errors on either side are swallowed, so the
 * caller sees no error and the receiver gets null.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text;

namespace Infrastructure.Shared.Helpers;

public class ProcessMessageHelper
{
    public class Win32Helper
    {
        public const int WM_COPYDATA = 0x4A;

        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        public static void SendMessageString(IntPtr hWnd, string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            // The added terminator lets the receiver read the text with PtrToStringUni, which
            // stops at the first null. For "ab" this gives 3 UTF-16 units, so cbData is 6 bytes.
            byte[] bytes = Encoding.Unicode.GetBytes(message + '\0');

            COPYDATASTRUCT copyData = new COPYDATASTRUCT
            {
                dwData = IntPtr.Zero,
                cbData = bytes.Length,
                lpData = Marshal.AllocHGlobal(bytes.Length)
            };

            try
            {
                Marshal.Copy(bytes, 0, copyData.lpData, bytes.Length);
                SendMessage(hWnd, WM_COPYDATA, IntPtr.Zero, ref copyData);
            }
            finally
            {
                // The buffer can be freed here because SendMessage is synchronous and returns only
                // after the target window has handled the message.
                Marshal.FreeHGlobal(copyData.lpData);
            }
        }
    }

    public static void SendMessageToOtherProcess(string message)
    {
        try
        {
            var current = Process.GetCurrentProcess();
            var others = Process.GetProcessesByName(current.ProcessName);
            foreach (var other in others)
            {
                // This skips the caller itself, because GetProcessesByName also returns the
                // current process.
                if (other.Id != current.Id)
                {
                    Win32Helper.SetForegroundWindow(other.MainWindowHandle);
                    Win32Helper.SendMessageString(other.MainWindowHandle, message);
                }
            }
        }
        catch (Exception) { }
    }

    public static string? GetMessageFromOtherProcess(IntPtr lParam)
    {
        try
        {
            var copyData = (Win32Helper.COPYDATASTRUCT?)Marshal.PtrToStructure(lParam, typeof(Win32Helper.COPYDATASTRUCT));
            if (copyData.HasValue)
            {
                return Marshal.PtrToStringUni(copyData.Value.lpData);
            }

            return null;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
