namespace ObdaNo.Domain.Shared;

/// <summary>
///     App2 启动模式枚举
/// </summary>
public enum AppRunMode
{
    /// <summary>
    /// Values follow declaration order from 0; reordering changes the stored numbers.
    /// </summary>
    Hotel,
    School,
    Office,
    Apartment,
    DBLock,
    WirelessLock,
    Dev,
    Release,
    DMO,
    Measure,
    Lift,
    Menjin,
    Whole,
    // Client names of the modes above.
    HotelMode = Hotel,
    HotelLongRentHouse = Apartment
}
