using Furion.DependencyInjection;

namespace ObdaNo.Domain.Shared
{

    /// <summary>
    /// 客房类型常量值
    /// </summary>
    public class RoomTypeConsts
    {
        /// <summary>
        /// 客房
        /// </summary>
        public const int RT_COMMON_ROOMS = 1;
        /// <summary>
        /// 套房
        /// </summary>
        public const int RT_SUITE_ROOMS = 2;
        /// <summary>
        /// 楼层门
        /// </summary>
        public const int RT_FLOOR_GATE = 4;
        /// <summary>
        /// 楼栋门
        /// </summary>
        public const int RT_BUILDING_GATE = 8;
        /// <summary>
        /// 酒店门
        /// </summary>
        public const int RT_HOTEL_GATE = 16;
    }
}
