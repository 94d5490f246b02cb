/*
 * Exposes card families as localized SysType entries, one per EnumCardFamily member, in a class
 * Furion registers as a singleton. Each property creates its SysType on first access, taking
 * TypeCode from the enum value. It then overwrites TypeName from L.Text on every access, so the
 * shared object's label reflects the latest reader's culture. Unlike the status dictionaries, this
 * class provides no Items collection, so callers pick entries by property.
 */
using Domain.Shared;
using Furion;
using Furion.DependencyInjection;
using Furion.Localization;
using System;

namespace ObdaNo.Domain.Shared
{
    /// <summary>
    /// 卡类型字典
    /// </summary>
    public class CardFamily : ISingleton
    {
        private SysType _cfCpu;

        /// <summary>
        /// CPU卡
        /// </summary>
        public SysType CF_CPU
        {
            get
            {
                // TypeCode is the integer cast of the enum member, so it stays in step with
                // EnumCardFamily if that enum's values change.
                _cfCpu ??= new() { TypeCode = (int)EnumCardFamily.CF_CPU };
                _cfCpu.TypeName = L.Text["CF_CPU"];
                return _cfCpu;
            }
        }

        private SysType _cfIc;

        /// <summary>
        /// IC卡 或者CPU卡
        /// </summary>
        public SysType CF_IC
        {
            get
            {
                _cfIc ??= new() { TypeCode = (int)EnumCardFamily.CF_IC };
                _cfIc.TypeName = L.Text["CF_IC"];
                return _cfIc;
            }
        }

        private SysType _cf256;

        /// <summary>
        /// 卡不需要进行加密处理（Mifare 1 卡或 cpu卡）
        /// </summary>
        public SysType CF_256
        {
            get
            {
                _cf256 ??= new() { TypeCode = (int)EnumCardFamily.CF_256 };
                _cf256.TypeName = L.Text["CF_256"];
                return _cf256;
            }
        }

        private SysType _cfT5557;

        /// <summary>
        /// MF1 EM4100兼容卡 T5557
        /// </summary>
        public SysType CF_T5557
        {
            get
            {
                _cfT5557 ??= new() { TypeCode = (int)EnumCardFamily.CF_T5557 };
                _cfT5557.TypeName = L.Text["CF_T5557"];
                return _cfT5557;
            }
        }

        private SysType _cfMf1;

        /// <summary>
        /// CF_MF1 and CF_MF0 follow the same cache-then-relabel pattern, and each one's L.Text key
        /// matches its property name.
        /// </summary>
        public SysType CF_MF1
        {
            get
            {
                _cfMf1 ??= new() { TypeCode = (int)EnumCardFamily.CF_MF1 };
                _cfMf1.TypeName = L.Text["CF_MF1"];
                return _cfMf1;
            }
        }

        private SysType _cfMf0;

        public SysType CF_MF0
        {
            get
            {
                _cfMf0 ??= new() { TypeCode = (int)EnumCardFamily.CF_MF0 };
                _cfMf0.TypeName = L.Text["CF_MF0"];
                return _cfMf0;
            }
        }

    }
}
