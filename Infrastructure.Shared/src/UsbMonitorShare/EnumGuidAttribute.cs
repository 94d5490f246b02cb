using System;

namespace Infrastructure.Shared.UsbMonitorShare
{
    /// <summary>
    /// Indicate an enum's Guid when its actual value is not a Guid.
    /// </summary>
    internal class EnumGuidAttribute : Attribute
    {
        /// <summary>
        /// Initialised the attribute with an "Empty" Guid.
        /// </summary>
        public EnumGuidAttribute()
        {
            this.Guid = System.Guid.Empty;
        }

        /// <summary>
        /// Initialised the attribute with a guid equivalent to the specified parameters.
        /// </summary>
        public EnumGuidAttribute(uint a, ushort b, ushort c, byte d, byte e, byte f, byte g, byte h, byte i, byte j, byte k)
        {
            // Mirrors the eleven-part Guid constructor, because a Guid cannot be an attribute
            // argument but its numeric parts can.
            this.Guid = new Guid(a, b, c, d, e, f, g, h, i, j, k);
        }

        /// <summary>
        /// Initialised the attribute with a guid equivalent to the specified guid (as a string).
        /// </summary>
        public EnumGuidAttribute(string guid)
        {
            // Attribute constructors run when the attribute is read through reflection, so a
            // malformed string throws FormatException at that point.
            this.Guid = new Guid(guid);
        }

        /// <summary>
        /// The Guid represented by this Attribute instance.
        /// </summary>
        public Guid Guid { get; private set; }
    }
}
