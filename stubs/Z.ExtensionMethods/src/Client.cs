// Stand-in for Z.ExtensionMethods (namespace Z.ExtensionMethods.VB): the string conversions and checks the WPF client (ObdaNo.Shared) calls.
using System;
using System.Linq;
using System.Text;

namespace Z.ExtensionMethods.VB
{
    public static partial class Extensions_507
    {
        /// <summary>The string's bytes in the default encoding.</summary>
        public static byte[] ToByteArray(this string @this) => Encoding.Default.GetBytes(@this);

        /// <summary>The first length characters.</summary>
        public static string Left(this string @this, int length) => @this.Substring(0, length);

        /// <summary>The last length characters.</summary>
        public static string Right(this string @this, int length) => @this.Substring(@this.Length - length);

        /// <summary>True when the sequence has no element.</summary>
        public static bool IsEmpty<T>(this System.Collections.Generic.IEnumerable<T> @this) => !@this.Any();

        /// <summary>True when the string is a number.</summary>
        public static bool IsNumeric(this string @this) => double.TryParse(@this, out _);

        /// <summary>True when every character is a letter or a digit.</summary>
        public static bool IsAlphaNumeric(this string @this) => @this.All(char.IsLetterOrDigit);

        public static uint ToUInt32(this string @this) => Convert.ToUInt32(@this);

        /// <summary>The number as a byte (overflow throws).</summary>
        public static byte ToByte(this int @this) => Convert.ToByte(@this);

        public static float ToFloat(this string @this, IFormatProvider provider) => Convert.ToSingle(@this, provider);
    }
}
