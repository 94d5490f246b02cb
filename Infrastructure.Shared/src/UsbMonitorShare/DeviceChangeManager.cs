using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Infrastructure.Shared.UsbMonitorShare
{
    /// <summary>
    /// 为窗口注册设备通知（所有设备接口类），并把窗口收到的 WM_DEVICECHANGE 解析成事件参数。
    /// 窗口的消息循环须把消息交给 WndProc（签名与 WPF HwndSourceHook 相同）。
    /// </summary>
    public class DeviceChangeManager
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVTYP_OEM = 0, DBT_DEVTYP_VOLUME = 2, DBT_DEVTYP_PORT = 3, DBT_DEVTYP_DEVICEINTERFACE = 5, DBT_DEVTYP_HANDLE = 6;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0, DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 4;

        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, ref DEV_BROADCAST_DEVICEINTERFACE notificationFilter, int flags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);

        private IntPtr _notificationHandle = IntPtr.Zero;

        /// <summary>
        /// 为窗口注册所有设备接口类的通知
        /// </summary>
        public void Register(IntPtr windowHandle)
        {
            var filter = new DEV_BROADCAST_DEVICEINTERFACE
            {
                dbcc_size = Marshal.SizeOf<DEV_BROADCAST_DEVICEINTERFACE>(),
                dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE,
            };
            _notificationHandle = RegisterDeviceNotification(windowHandle, ref filter, DEVICE_NOTIFY_WINDOW_HANDLE | DEVICE_NOTIFY_ALL_INTERFACE_CLASSES);
            if (_notificationHandle == IntPtr.Zero)
            {
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        /// <summary>
        /// 取消注册
        /// </summary>
        public void Unregister()
        {
            if (_notificationHandle != IntPtr.Zero)
            {
                UnregisterDeviceNotification(_notificationHandle);
                _notificationHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// 窗口消息处理：WM_DEVICECHANGE 时通过 IUsbMonitorEvents 引发对应事件和 UsbChanged
        /// </summary>
        public IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != WM_DEVICECHANGE || this is not IUsbMonitorEvents events)
            {
                return IntPtr.Zero;
            }
            var action = (UsbDeviceChangeEvent)wParam.ToInt32();
            UsbEventArgs args = new(action);
            if (lParam != IntPtr.Zero)
            {
                switch (Marshal.ReadInt32(lParam, 4))
                {
                    case DBT_DEVTYP_OEM:
                        var oem = new UsbEventOemArgs(action, (uint)Marshal.ReadInt32(lParam, 12), (uint)Marshal.ReadInt32(lParam, 16));
                        events.CallUsbOem(this, oem);
                        args = oem;
                        break;
                    case DBT_DEVTYP_VOLUME:
                        var mask = (uint)Marshal.ReadInt32(lParam, 12);
                        var drives = new List<char>();
                        for (var i = 0; i < 26; i++)
                        {
                            if ((mask & (1u << i)) != 0) drives.Add((char)('A' + i));
                        }
                        var volume = new UsbEventVolumeArgs(action, drives.ToArray(), (ushort)Marshal.ReadInt16(lParam, 16));
                        events.CallUsbVolumem(this, volume);
                        args = volume;
                        break;
                    case DBT_DEVTYP_PORT:
                        var port = new UsbEventPortArgs(action, Marshal.PtrToStringUni(lParam + 12));
                        events.CallUsbPort(this, port);
                        args = port;
                        break;
                    case DBT_DEVTYP_DEVICEINTERFACE:
                        var di = Marshal.PtrToStructure<DEV_BROADCAST_DEVICEINTERFACE>(lParam);
                        var deviceInterface = new UsbEventDeviceInterfaceArgs(action, di.dbcc_classguid, Marshal.PtrToStringUni(lParam + 28));
                        events.CallUsbDeviceInterface(this, deviceInterface);
                        args = deviceInterface;
                        break;
                    case DBT_DEVTYP_HANDLE:
                        // dbch_handle 在头部（12 字节）之后按指针对齐，其后是 hdevnotify 和 dbch_eventguid
                        var offset = IntPtr.Size == 8 ? 16 : 12;
                        var handle = Marshal.ReadIntPtr(lParam, offset);
                        var eventGuid = Marshal.PtrToStructure<Guid>(lParam + offset + 2 * IntPtr.Size);
                        var handleArgs = new UsbEventHandleArgs(action, handle, eventGuid);
                        events.CallUsbHandle(this, handleArgs);
                        args = handleArgs;
                        break;
                }
            }
            events.CallUsbChanged(this, args);
            return IntPtr.Zero;
        }
    }
}
