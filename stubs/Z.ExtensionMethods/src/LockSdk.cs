// Stand-in for Z.ExtensionMethods (namespace Z.ExtensionMethods.VB): the conversion LockSDK.Service uses.
using System;
using System.Globalization;

namespace Z.ExtensionMethods.VB
{
    public static partial class Extensions_507
    {
        public static DateTime ToDateTimeOrDefault(this string @this, DateTime defaultValue) =>
            DateTime.TryParse(@this, CultureInfo.CurrentCulture, DateTimeStyles.None, out var value) ? value : defaultValue;
    }
}
