using System;
using System.Runtime.InteropServices;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// WPF DPI 감응형 처리를 위한 헬퍼 클래스
    /// </summary>
    public static class DpiHelper
    {
        /// <summary>
        /// The field name identifies this pseudo-handle; the value is passed to Windows as is.
        /// </summary>
        private static readonly IntPtr DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2 = new IntPtr(-4);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetProcessDpiAwarenessContext(IntPtr dpiAwarenessContext);

        /// <summary>
        /// 애플리케이션을 Per-Monitor V2 DPI 인식으로 설정합니다.
        /// 이는 다중 모니터 환경에서 각 모니터의 DPI 설정에 따라 애플리케이션이 적절하게 크기 조정되도록 보장합니다.
        /// </summary>
        public static void EnablePerMonitorV2DpiAwareness()
        {
            // Failure is reported by return value, not an exception; the catch only covers a
            // missing export. It must run before any window is created.
            try
            {
                SetProcessDpiAwarenessContext(DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2);
            }
            catch (Exception)
            {
                // DPI 설정 실패 시 무시 (하위 호환성)
            }
        }
    }
}
