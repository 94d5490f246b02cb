/*
 * Forwards USB device-interface notifications from a UsbMonitorManager bound to a view to
 * caller-supplied async callbacks: one for arrival and one for every other action. StartMonitor
 * must run before events flow; Dispose unhooks the handler and drops the callbacks.
 */
using Infrastructure.Shared.UsbMonitorShare;
using System.Windows;
using WinWpf.Base.Shared.WpfUsbMonitorShare;
using WinWpf.Shared.Views.Base;
using UsbEventActionEnum = Infrastructure.Shared.UsbMonitorShare.UsbDeviceChangeEvent;

namespace WinWpf.Shared.Services;

public class UsbDeviceService : ITransient
{
    private WinWpf.Base.Shared.WpfUsbMonitorShare.UsbMonitorManager? _usbMonitor = null;
    private Func<UsbEventDeviceInterfaceArgs, ValueTask>? _usbArrival;
    private Func<UsbEventDeviceInterfaceArgs, ValueTask>? _usbRemove;

    public void StartMonitor(ViewBase view,
        Func<UsbEventDeviceInterfaceArgs, ValueTask>? usbArrival = null,
        Func<UsbEventDeviceInterfaceArgs, ValueTask>? usbRemove = null
        )
    {
        // Calling StartMonitor again creates a new monitor without unsubscribing from the previous
        // one.
        _usbMonitor = new(view, true);
        _usbArrival = usbArrival;
        _usbRemove = usbRemove;
        _usbMonitor.UsbDeviceInterface += UsbDeviceInterface;
    }

    /// <summary>
    /// async void lets the event handler await the callbacks. An exception thrown by a callback
    /// surfaces on the synchronization context instead of returning to the monitor.
    /// </summary>
    private async void UsbDeviceInterface(object? sender, UsbEventDeviceInterfaceArgs e)
    {
        if (e.Action == UsbEventActionEnum.DEVICEARRIVAL)
        {
            if (_usbArrival != null)
            {
                await _usbArrival.Invoke(e);
            }
        }
        else
        {
            if (_usbRemove != null)
            {
                await _usbRemove.Invoke(e);
            }
        }
    }

    /// <summary>
    /// 关闭
    /// </summary>
    public void Dispose()
    {
        if (_usbMonitor != null)
        {
            _usbMonitor.UsbDeviceInterface -= UsbDeviceInterface;
            _usbMonitor = null;
        }
        _usbArrival = null;
        _usbRemove= null;
    }
}
