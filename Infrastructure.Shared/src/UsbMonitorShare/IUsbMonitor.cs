using System;

namespace Infrastructure.Shared.UsbMonitorShare
{
    /// <summary>
    /// USB 监视器：事件和启动/停止
    /// </summary>
    public interface IUsbMonitor
    {
        event EventHandler<UsbEventOemArgs>? UsbOem;
        event EventHandler<UsbEventVolumeArgs>? UsbVolume;
        event EventHandler<UsbEventPortArgs>? UsbPort;
        event EventHandler<UsbEventDeviceInterfaceArgs>? UsbDeviceInterface;
        event EventHandler<UsbEventHandleArgs>? UsbHandle;
        event EventHandler<UsbEventArgs>? UsbChanged;

        void Start();

        void Stop();
    }

    /// <summary>
    /// 由 DeviceChangeManager 在收到 WM_DEVICECHANGE 时调用，用来引发事件
    /// </summary>
    public interface IUsbMonitorEvents
    {
        void CallUsbOem(object? sender, UsbEventOemArgs args);
        void CallUsbVolumem(object? sender, UsbEventVolumeArgs args);
        void CallUsbPort(object? sender, UsbEventPortArgs args);
        void CallUsbDeviceInterface(object? sender, UsbEventDeviceInterfaceArgs args);
        void CallUsbHandle(object? sender, UsbEventHandleArgs args);
        void CallUsbChanged(object? sender, UsbEventArgs args);
    }
}
