/*
 * Asks the Windows shell through SHChangeNotify to redraw icons, globally and optionally for one
 * path, ignoring any failure.
 */
using System;
using System.Runtime.InteropServices;

namespace Infrastructure.Shared.Helpers
{
    public class IconHelper
    {
        private const uint SHCNE_UPDATEITEM = 0x00002000;
        private const uint SHCNF_PATHW = 0x00000004;

        [DllImport("shell32.dll")]
        private static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// 아이콘 / Shell 항목의 표시를 업데이트하도록 Windows에 지시합니다.
        /// </summary>
        public static void RefreshIcon(string? filePath = null)
        {
            try
            {
                SHChangeNotify(0x08000000, 0, IntPtr.Zero, IntPtr.Zero);    // 파일 연결 변경을 시스템에 알려 아이콘을 새로고침합니다.

                // When a path is given, a second notice marks that single item as updated, passing
                // the path as a Unicode string.
                if (filePath != null)
                    SHChangeNotify(SHCNE_UPDATEITEM, SHCNF_PATHW, Marshal.StringToCoTaskMemUni(filePath), IntPtr.Zero);
            }
            catch (Exception)
            { }
        }
    }
}
