/*
 * A value type for a parameter block made of four bit-addressable BY fields, fifteen plain bytes
 * and a 20-byte RFU array that is marshaled inline.
 */
using System.Runtime.InteropServices;

namespace LockSDK.Api.Models
{
    public struct SYS_PARA_SETTING
    {
        public BY BY1;

        public BY BY2;

        public BY BY3;

        public byte BY40;

        public byte BY41;

        public byte BY42;

        public byte BY43;


        public byte BY44;


        public byte BY45;

        public byte BY46;


        public BY BY6;


        public byte BY50;


        public byte BY51;


        public byte BY52;


        public byte BY53;


        public byte BY54;


        public byte BY55;


        public byte BY56;


        public byte BY57;


        /// <summary>
        /// RFU is marshaled as exactly 20 inline bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20, ArraySubType = UnmanagedType.I1)]
        public byte[] RFU;

        /// <summary>
        /// The empty constructor leaves every byte zero and RFU null.
        /// </summary>
        public SYS_PARA_SETTING()
        {
        }
    }
}
