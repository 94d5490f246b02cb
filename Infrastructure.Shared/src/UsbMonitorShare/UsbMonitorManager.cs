using System;

namespace Infrastructure.Shared.UsbMonitorShare
{
    /// <summary>
    /// Provides a manager for USB device change events. USB drives device are not directly monitored (instead volume devices are monitored)
    /// </summary>
    public class UsbMonitorManager : DeviceChangeManager, IUsbMonitorEvents, IUsbMonitor
    {
        /// <summary>
        /// Start reads this field when it is called, so set the window handle before calling Start.
        /// </summary>
        public IntPtr WindowHandle = IntPtr.Zero;

        /// <summary>
        /// OEM device change occurred.
        /// </summary>
        public event EventHandler<UsbEventOemArgs>? UsbOem;

        /// <summary>
        /// Volume device change occurred.
        /// </summary>
        public event EventHandler<UsbEventVolumeArgs>? UsbVolume;

        /// <summary>
        /// Port device change occurred.
        /// </summary>
        public event EventHandler<UsbEventPortArgs>? UsbPort;

        /// <summary>
        /// A device interface was arrvied or removed
        /// </summary>
        public event EventHandler<UsbEventDeviceInterfaceArgs>? UsbDeviceInterface;

        /// <summary>
        /// Device handle change occurred.
        /// </summary>
        public event EventHandler<UsbEventHandleArgs>? UsbHandle;

        /// <summary>
        /// Any device change occurred.
        /// </summary>
        public event EventHandler<UsbEventArgs>? UsbChanged;

        /// <summary>
        /// Events can only be raised by their declaring class, so these methods let outside
        /// device-change code raise them. If nobody subscribed, the call does nothing.
        /// </summary>
        public void CallUsbOem(object? sender, UsbEventOemArgs args)
        {
            this.UsbOem?.Invoke(sender, args);
        }

        public void CallUsbVolumem(object? sender, UsbEventVolumeArgs args)
        {
            this.UsbVolume?.Invoke(sender, args);
        }

        public void CallUsbPort(object? sender, UsbEventPortArgs args)
        {
            this.UsbPort?.Invoke(sender, args);
        }

        public void CallUsbDeviceInterface(object? sender, UsbEventDeviceInterfaceArgs args)
        {
            this.UsbDeviceInterface?.Invoke(sender, args);
        }

        public void CallUsbHandle(object? sender, UsbEventHandleArgs args)
        {
            this.UsbHandle?.Invoke(sender, args);
        }

        /// <summary>
        /// The specific Call methods never raise UsbChanged, so a caller that wants both must
        /// invoke this as well.
        /// </summary>
        public void CallUsbChanged(object? sender, UsbEventArgs args)
        {
            this.UsbChanged?.Invoke(sender, args);
        }

        /// <summary>
        /// Register and Unregister come from DeviceChangeManager; Stop is the counterpart of Start.
        /// </summary>
        public void Start()
        {
            this.Register(this.WindowHandle);
        }

        public void Stop()
        {
            this.Unregister();
        }
    }
}
