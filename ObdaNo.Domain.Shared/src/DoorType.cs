using Domain.Shared;
using Furion.DependencyInjection;
using Furion.Localization;

namespace ObdaNo.Domain.Shared;

/// <summary>
///     通道门类型 (楼栋门/楼层门/酒店大门), codes from <see cref="RoomTypeConsts"/>
/// </summary>
public class DoorType : ISingleton
{
    private SysType _buildingGate;
    private SysType _floorGate;
    private SysType _hotelGate;

    /// <summary>
    ///     楼栋通道门
    /// </summary>
    public SysType RT_BUILDING_GATE
    {
        get
        {
            _buildingGate ??= new() { TypeCode = RoomTypeConsts.RT_BUILDING_GATE };
            _buildingGate.TypeName = L.Text[nameof(RT_BUILDING_GATE)];
            return _buildingGate;
        }
    }

    /// <summary>
    ///     楼层通道门
    /// </summary>
    public SysType RT_FLOOR_GATE
    {
        get
        {
            _floorGate ??= new() { TypeCode = RoomTypeConsts.RT_FLOOR_GATE };
            _floorGate.TypeName = L.Text[nameof(RT_FLOOR_GATE)];
            return _floorGate;
        }
    }

    /// <summary>
    ///     酒店大门
    /// </summary>
    public SysType RT_HOTEL_GATE
    {
        get
        {
            _hotelGate ??= new() { TypeCode = RoomTypeConsts.RT_HOTEL_GATE };
            _hotelGate.TypeName = L.Text[nameof(RT_HOTEL_GATE)];
            return _hotelGate;
        }
    }

    public List<SysType> Items => [RT_FLOOR_GATE, RT_BUILDING_GATE, RT_HOTEL_GATE];
}
