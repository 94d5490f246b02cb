/*
 * Defines the argument types for device-change events. The base carries the action, the OEM
 * subclass adds an identifier and a supplementary value, and the port subclass adds a device name.
 * The constructors are internal, so these objects are only created inside this assembly.
 */
using System;

namespace Infrastructure.Shared.UsbMonitorShare
{
    /// <summary>
    /// A container for device change event arguments.
    /// </summary>
    public class UsbEventArgs : EventArgs
    {
        /// <summary>
        /// The action is fixed at construction, because the setter is private.
        /// </summary>
        internal UsbEventArgs(UsbDeviceChangeEvent action)
        {
            this.Action = action;
        }

        /// <summary>
        /// Get the device change action type.
        /// </summary>
        public UsbDeviceChangeEvent Action { get; private set; }

        public override string ToString()
        {
            return $"{this.Action}";
        }
    }

    public class UsbEventOemArgs : UsbEventArgs
    {
        internal UsbEventOemArgs(UsbDeviceChangeEvent action, uint identifier, uint suppFunc)
            : base(action)
        {
            this.Identifier = identifier;
            this.SuppFunc = suppFunc;
        }

        /// <summary>
        /// The device identifier.
        /// </summary>
        public uint Identifier { get; private set; }

        /// <summary>
        /// Supplementary information.
        /// </summary>
        public uint SuppFunc { get; private set; }

        public override string ToString()
        {
            // For example, Identifier 5 and SuppFunc 0 produce "<action> OEM: Identifier=5
            // SuppFunc=0".
            return $"{this.Action} OEM: Identifier={this.Identifier} SuppFunc={this.SuppFunc}";
        }
    }

    public class UsbEventPortArgs : UsbEventArgs
    {
        internal UsbEventPortArgs(UsbDeviceChangeEvent action, string name)
            : base(action)
        {
            this.Name = name;
        }

        /// <summary>
        /// The device name.
        /// </summary>
        public string Name { get; private set; }

        public override string ToString()
        {
            // The name is shown as stored, without quoting.
            return $"{this.Action} Port: Name={this.Name}";
        }
    }
}
