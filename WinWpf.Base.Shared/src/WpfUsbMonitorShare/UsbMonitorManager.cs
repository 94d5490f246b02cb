using System.Windows;
using System.Windows.Interop;

namespace WinWpf.Base.Shared.WpfUsbMonitorShare;

/// <summary>
/// 监听窗口的 USB 设备变化（窗口消息交给 Infrastructure.Shared 的 UsbMonitorManager 处理）
/// </summary>
public class UsbMonitorManager : Infrastructure.Shared.UsbMonitorShare.UsbMonitorManager
{
    public UsbMonitorManager(Window window, bool start)
    {
        WindowHandle = new WindowInteropHelper(window).EnsureHandle();
        HwndSource.FromHwnd(WindowHandle)?.AddHook(WndProc);
        if (start)
        {
            Start();
        }
    }
}
