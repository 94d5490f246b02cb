using System;

namespace Infrastructure.Shared.UsbMonitorShare
{
    /// <summary>
    /// 卷设备（U 盘等）变化：涉及的盘符
    /// </summary>
    public class UsbEventVolumeArgs : UsbEventArgs
    {
        internal UsbEventVolumeArgs(UsbDeviceChangeEvent action, char[] drives, ushort flags)
            : base(action)
        {
            this.Drives = drives;
            this.Flags = flags;
        }

        /// <summary>
        /// 盘符
        /// </summary>
        public char[] Drives { get; private set; }

        /// <summary>
        /// DBTF_ 标志（1 介质变化，2 网络卷）
        /// </summary>
        public ushort Flags { get; private set; }

        public override string ToString()
        {
            return $"{this.Action} Volume: Drives={new string(this.Drives)} Flags={this.Flags}";
        }
    }

    /// <summary>
    /// 设备接口到达或移除
    /// </summary>
    public class UsbEventDeviceInterfaceArgs : UsbEventArgs
    {
        internal UsbEventDeviceInterfaceArgs(UsbDeviceChangeEvent action, Guid classGuid, string name)
            : base(action)
        {
            this.ClassGuid = classGuid;
            this.Name = name;
        }

        /// <summary>
        /// 设备接口类
        /// </summary>
        public Guid ClassGuid { get; private set; }

        /// <summary>
        /// 设备路径
        /// </summary>
        public string Name { get; private set; }

        public override string ToString()
        {
            return $"{this.Action} DeviceInterface: ClassGuid={this.ClassGuid} Name={this.Name}";
        }
    }

    /// <summary>
    /// 设备句柄相关的变化
    /// </summary>
    public class UsbEventHandleArgs : UsbEventArgs
    {
        internal UsbEventHandleArgs(UsbDeviceChangeEvent action, IntPtr handle, Guid eventGuid)
            : base(action)
        {
            this.Handle = handle;
            this.EventGuid = eventGuid;
        }

        /// <summary>
        /// 设备句柄
        /// </summary>
        public IntPtr Handle { get; private set; }

        /// <summary>
        /// 自定义事件 Guid
        /// </summary>
        public Guid EventGuid { get; private set; }

        public override string ToString()
        {
            return $"{this.Action} Handle: Handle={this.Handle} EventGuid={this.EventGuid}";
        }
    }
}
