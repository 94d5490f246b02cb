/*
 * Provides the billing time units as localized SysType entries, one cached per EnumCalcTimeMode
 * member in a Furion singleton. Each getter sets TypeCode once and reloads TypeName from L.Text on
 * every read, so labels track the current culture. No Items list exists here, so callers read the
 * properties directly.
 */
using Domain.Shared;
using Furion.DependencyInjection;
using Furion.Localization;

namespace ObdaNo.Domain.Shared
{
    public class CalcTimeMode : ISingleton
    {
        private SysType _day;

        /// <summary>
        /// 以日为单位
        /// </summary>
        public SysType Day
        {
            get
            {
                _day ??= new() { TypeCode = (int)EnumCalcTimeMode.Day };
                _day.TypeName = L.Text["Day"];
                return _day;
            }
        }

        private SysType _hour;

        /// <summary>
        /// 以小时为单位
        /// </summary>
        public SysType Hour
        {
            get
            {
                _hour ??= new() { TypeCode = (int)EnumCalcTimeMode.Hour };
                _hour.TypeName = L.Text["Hour"];
                return _hour;
            }
        }

        private SysType _month;

        /// <summary>
        /// 以	分钟为单位
        /// </summary>
        public SysType Month
        {
            get
            {
                _month ??= new() { TypeCode = (int)EnumCalcTimeMode.Month };
                _month.TypeName = L.Text["Month"];
                return _month;
            }
        }
    }
}
