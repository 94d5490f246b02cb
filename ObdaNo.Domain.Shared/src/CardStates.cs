/*
 * Lists the room-card states as localized SysType entries, one per EnumCardStates member, inside a
 * Furion singleton. Getters cache the SysType on the first read with a fixed TypeCode and refresh
 * TypeName from L.Text on each read. Items walks the public properties by reflection, keeps the
 * enabled SysType values and orders them by TypeCode.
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
    /// 房卡状态字典
    /// </summary>
    public class CardStates: ISingleton
    {
        private SysType _unuse;

        public SysType UNUSE
        {
            get
            {
                // Each label is looked up under the same upper-case key as its property name.
                // TypeCode comes from the matching EnumCardStates member.
                _unuse ??= new() { TypeCode = (int)EnumCardStates.UNUSE };
                _unuse.TypeName = L.Text["UNUSE"];
                return _unuse;
            }
        }

        private SysType _inuse;

        public SysType INUSE
        {
            get
            {
                _inuse ??= new() { TypeCode = (int)EnumCardStates.INUSE };
                _inuse.TypeName = L.Text["INUSE"];
                return _inuse;
            }
        }

        private SysType _lost;

        public SysType LOST
        {
            get
            {
                _lost ??= new() { TypeCode = (int)EnumCardStates.LOST };
                _lost.TypeName = L.Text["LOST"];
                return _lost;
            }
        }

        private SysType _reserve;

        public SysType RESERVE
        {
            get
            {
                _reserve ??= new() { TypeCode = (int)EnumCardStates.RESERVE };
                _reserve.TypeName = L.Text["RESERVE"];
                return _reserve;
            }
        }

        private SysType _lostOrder;

        public SysType LOSTORDER
        {
            get
            {
                _lostOrder ??= new() { TypeCode = (int)EnumCardStates.LOSTORDER };
                _lostOrder.TypeName = L.Text["LOSTORDER"];
                return _lostOrder;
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
                // Excluding Items stops the reflective GetValue from calling this getter again
                // without end.
                foreach (var propertyInfo in GetType().GetProperties()
                    .Where(p => p.Name != nameof(Items)))
                {
                    // Each TypeName is refreshed as a side effect of GetValue, and entries whose
                    // Enabled is false are left out.
                    if (propertyInfo.GetValue(this) is SysType type && type.Enabled)
                        items.Add(type);
                }
                // The kept entries are sorted by code, so the order comes from EnumCardStates
                // values rather than property declaration order.
                return items.OrderBy(s => s.TypeCode).ToList();
            }
        }
        #endregion
    }
}
