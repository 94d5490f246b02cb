/*
 * Lists the room pricing types as localized SysType entries and also exposes two enum values as
 * int constants. Each property caches one SysType per EnumCalcPriceType member, fixing its
 * TypeCode on the first read and reloading its TypeName from L.Text on every read. Items gathers
 * the enabled entries by reflection in TypeCode order. As an ISingleton, one instance and its
 * cached entries are shared across the application.
 */
using Domain.Shared;
using Furion.DependencyInjection;
using Furion.Localization;
using System.Collections.Generic;
using System.Linq;

namespace ObdaNo.Domain.Shared
{
    public class CalcPriceType : ISingleton
    {
        /// <summary>
        /// 钟点房 / 午夜房 as stored in RoomInfo.CalcPriceType
        /// </summary>
        public const int Hour = (int)EnumCalcPriceType.Hour_Room;
        public const int Day = (int)EnumCalcPriceType.Midnight_Room;

        private SysType _wholeDayRoom;

        /// <summary>
        /// 整日房
        /// </summary>
        public SysType Whole_Day_Room
        {
            get
            {
                // TypeCode is the cast enum value, so it tracks EnumCalcPriceType if the enum's
                // numbers change.
                _wholeDayRoom ??= new() { TypeCode = (int)EnumCalcPriceType.Whole_Day_Room };
                _wholeDayRoom.TypeName = L.Text["Whole_Day_Room"];
                return _wholeDayRoom;
            }
        }

        private SysType _hourRoom;

        /// <summary>
        /// 钟点房
        /// </summary>
        public SysType Hour_Room
        {
            get
            {
                _hourRoom ??= new() { TypeCode = (int)EnumCalcPriceType.Hour_Room };
                _hourRoom.TypeName = L.Text["Hour_Room"];
                return _hourRoom;
            }
        }

        private SysType _midnightRoom;

        /// <summary>
        /// 午夜房
        /// </summary>
        public SysType Midnight_Room
        {
            get
            {
                _midnightRoom ??= new() { TypeCode = (int)EnumCalcPriceType.Midnight_Room };
                _midnightRoom.TypeName = L.Text["Midnight_Room"];
                return _midnightRoom;
            }
        }

        #region 辅助方法
        /// <summary>
        /// 获取所有应用枚举显示的枚举属性列表
        /// </summary>
        /// <returns></returns>
        public List<SysType> Items
        {
            get
            {
                List<SysType> items = new();
                // Items is skipped so the getter does not invoke itself through reflection. The
                // const fields are not properties and never appear in the list.
                foreach (var propertyInfo in GetType().GetProperties()
                    .Where(p => p.Name != nameof(Items)))
                {
                    if (propertyInfo.GetValue(this) is SysType type && type.Enabled)
                        items.Add(type);
                }
                return items.OrderBy(s => s.TypeCode).ToList();
            }
        }
        #endregion
    }
}
