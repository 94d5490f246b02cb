/*
 * Publishes the room-registration statuses as localized SysType entries, one property per
 * EnumBillRoomStatus member. Furion registers the class as a singleton through ISingleton. Each
 * getter builds its SysType once and caches it in a private field, with TypeCode fixed to the
 * enum's integer value. It reassigns TypeName from L.Text on every read, so the label follows the
 * culture active at that moment while all callers share the same object. Items collects the
 * properties by reflection, so a new SysType property joins the list without other edits.
 */
using Domain.Shared;
using Furion;
using Furion.DependencyInjection;
using Furion.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObdaNo.Domain.Shared
{
    /// <summary>
    /// 住宿登记状态字典
    /// </summary>
    public class BillRoomStatus : ISingleton
    {
        private SysType _checkedIn;

        /// <summary>
        /// 已入住
        /// </summary>
        public SysType CheckedIn
        {
            get
            {
                // ??= creates the object only on the first read and later reads reuse it, so
                // TypeCode is set once and anything a caller writes onto the shared object stays
                // there.
                _checkedIn ??= new() { TypeCode = (int)EnumBillRoomStatus.CheckedIn };
                _checkedIn.TypeName = L.Text["CheckedIn"];
                return _checkedIn;
            }
        }

        private SysType _checkedOutPartial;

        /// <summary>
        /// 部份退房
        /// </summary>
        public SysType CheckedOutPartial
        {
            get
            {
                _checkedOutPartial ??= new() { TypeCode = (int)EnumBillRoomStatus.CheckedOutPartial };
                _checkedOutPartial.TypeName = L.Text["CheckedOutPartial"];
                return _checkedOutPartial;
            }
        }

        private SysType _checkedOut;

        /// <summary>
        /// 已退房
        /// </summary>
        public SysType CheckedOut
        {
            get
            {
                _checkedOut ??= new() { TypeCode = (int)EnumBillRoomStatus.CheckedOut };
                _checkedOut.TypeName = L.Text["CheckedOut"];
                return _checkedOut;
            }
        }

        private SysType _reservation;

        /// <summary>
        /// 已预约
        /// </summary>
        public SysType Reservation
        {
            get
            {
                _reservation ??= new() { TypeCode = (int)EnumBillRoomStatus.Reservation };
                _reservation.TypeName = L.Text["Reservation"];
                return _reservation;
            }
        }

        private SysType _lost;

        /// <summary>
        /// Same cache-then-relabel pattern as the other statuses, keyed to EnumBillRoomStatus.Lost.
        /// </summary>
        public SysType Lost
        {
            get
            {
                _lost ??= new() { TypeCode = (int)EnumBillRoomStatus.Lost };
                _lost.TypeName = L.Text["Lost"];
                return _lost;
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
                // Items is excluded because GetValue on it would run this same getter again and
                // recurse without end.
                foreach (var propertyInfo in GetType().GetProperties()
                    .Where(p => p.Name != nameof(Items)))
                {
                    // GetValue runs each getter, so building the list also creates any uncached
                    // entry and refreshes its TypeName. Values that are not SysType, or whose
                    // Enabled is false, are dropped.
                    if (propertyInfo.GetValue(this) is SysType type && type.Enabled)
                        items.Add(type);
                }
                // Sorting by TypeCode gives the enum's numeric order rather than reflection's
                // property order; for example, codes 3, 1, 2 come out as 1, 2, 3.
                return items.OrderBy(s => s.TypeCode).ToList();
            }
        }
        #endregion

        public BillRoomStatus()
        {

        }
    }
}
