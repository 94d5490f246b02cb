// Stand-in for Z.ExtensionMethods (namespace Z.ExtensionMethods.VB): the members Infrastructure.Shared calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Z.ExtensionMethods.VB
{
    public static partial class Extensions_507
    {
        /// <summary>
        /// Joins the items with the separator; with removeEmptyEntries, null or empty items are left out.
        /// </summary>
        public static string Join<T>(this IEnumerable<T> @this, string separator, bool removeEmptyEntries)
        {
            var items = @this.Select(x => x?.ToString());
            if (removeEmptyEntries)
            {
                items = items.Where(x => !string.IsNullOrEmpty(x));
            }
            return string.Join(separator, items);
        }

        public static char ToUpper(this char @this, CultureInfo culture) => char.ToUpper(@this, culture);
    }
}
