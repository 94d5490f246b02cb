namespace Infrastructure.Shared.UsbMonitorShare
{
    /// <summary>
    /// WM_DEVICECHANGE 的事件类型（wParam，DBT_ 值）
    /// </summary>
    public enum UsbDeviceChangeEvent
    {
        Unknown = 0,
        DEVNODES_CHANGED = 0x0007,
        DEVICEARRIVAL = 0x8000,
        DEVICEQUERYREMOVE = 0x8001,
        DEVICEQUERYREMOVEFAILED = 0x8002,
        DEVICEREMOVEPENDING = 0x8003,
        DEVICEREMOVECOMPLETE = 0x8004,
        DEVICETYPESPECIFIC = 0x8005,
        CUSTOMEVENT = 0x8006,
    }
}
