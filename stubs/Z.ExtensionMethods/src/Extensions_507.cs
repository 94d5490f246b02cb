// Stand-in for Z.ExtensionMethods (namespace Z.ExtensionMethods.VB): string and object checks and conversions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Z.ExtensionMethods.VB
{
    public static partial class Extensions_507
    {
        public static bool IsNullOrEmpty(this string @this) => string.IsNullOrEmpty(@this);

        public static bool IsNotNullOrEmpty(this string @this) => !string.IsNullOrEmpty(@this);

        public static bool IsNullOrWhiteSpace(this string @this) => string.IsNullOrWhiteSpace(@this);

        public static bool IsNotNullOrWhiteSpace(this string @this) => !string.IsNullOrWhiteSpace(@this);

        public static bool IsNull<T>(this T @this) where T : class => @this == null;

        public static bool IsNotNull<T>(this T @this) where T : class => @this != null;

        public static int ToInt32(this string @this) => Convert.ToInt32(@this, CultureInfo.InvariantCulture);

        public static int ToInt32(this object @this) => Convert.ToInt32(@this, CultureInfo.InvariantCulture);

        public static DateTime ToDateTime(this string @this) => Convert.ToDateTime(@this, CultureInfo.CurrentCulture);

        public static DateTime ToDateTime(this object @this) => Convert.ToDateTime(@this, CultureInfo.CurrentCulture);

        public static T As<T>(this object @this) => (T)@this;

        public static string StringJoin<T>(this IEnumerable<T> @this, string separator) => string.Join(separator, @this);

        public static bool IsFalse(this bool @this) => !@this;

        /// <summary>
        /// 浅拷贝（MemberwiseClone）
        /// </summary>
        public static T ShallowCopy<T>(this T @this)
        {
            var method = typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return (T)method.Invoke(@this, null);
        }

        public static void AddRange<T>(this ICollection<T> @this, params T[] values)
        {
            foreach (var value in values)
            {
                @this.Add(value);
            }
        }

        public static void AddRange<T>(this ICollection<T> @this, IEnumerable<T> values)
        {
            foreach (var value in values.ToList())
            {
                @this.Add(value);
            }
        }

        public static void RemoveWhere<T>(this ICollection<T> @this, Func<T, bool> predicate)
        {
            foreach (var item in @this.Where(predicate).ToList())
            {
                @this.Remove(item);
            }
        }

        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> @this, Action<T> action)
        {
            var items = @this.ToList();
            foreach (var item in items)
            {
                action(item);
            }
            return items;
        }
    }
}
