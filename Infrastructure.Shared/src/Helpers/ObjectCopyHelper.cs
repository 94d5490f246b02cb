/*
 * Copies values between objects by matching public instance property names with reflection. MapTo
 * fills a new instance of the target type, and both CopyTo overloads fill an existing target. Both
 * paths skip a source property when the target has no writable property of that name or the source
 * value is null, so any value already on the target is kept. The runtime types of the objects
 * decide which properties are read and written.
 */
using System.Reflection;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// 实体对象复制
    /// </summary>
    public static class ObjectCopyHelper
    {
        /// <summary>
        /// 复制到目标对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="s"></param>
        /// <param name="t"></param>
        public static void CopyTo<T>(this object s, T t)
        {
            // Forwards to the two-type overload with S as object; that overload reads the runtime
            // type of s, so nothing is lost by the widening.
            CopyTo<object, T>(s, t);
        }

        /// <summary>
        /// 源对象映射到目标对象
        /// </summary>
        public static T MapTo<T>(this object s) where T : class, new()
        {
            // A null s throws when GetType is called on it. A source value whose type cannot be
            // assigned to the target property makes SetValue throw and stops the mapping.
            var pArray = GetPropertyInfos(s.GetType());
            var d = new T();
            var tType = typeof(T);
            foreach (var item in pArray)
            {
                // The name lookup is case-sensitive, so Name and name are treated as different
                // properties.
                var t = tType.GetProperty(item.Name);
                if (t == null || !t.CanWrite)
                {
                    continue;
                }
                var v = item.GetValue(s, null);
                if (v == null)
                {
                    continue;
                }
                t.SetValue(d, v, null);
            }
            return d;
        }

        /// <summary>
        /// Only public instance properties are returned, including inherited ones; static and
        /// non-public properties are never copied.
        /// </summary>
        public static PropertyInfo[] GetPropertyInfos(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
        }

        /// <summary>
        /// Returns without doing anything when either object is null. Otherwise it copies each
        /// readable, non-null source property onto the target property of the same name when that
        /// property is writable.
        /// </summary>
        public static void CopyTo<S, T>(S source, T target)
        {
            if (source == null)
            {
                return;
            }

            if (target == null)
            {
                return;
            }
            var pArray = GetPropertyInfos(source.GetType());
            // Uses the target's runtime type rather than T, so properties that exist only on a
            // derived target type are still filled.
            var tType = target.GetType();
            foreach (var item in pArray)
            {
                if (!item.CanRead)
                {
                    continue;
                }
                var t = tType.GetProperty(item.Name);
                if (t == null)
                {
                    continue;
                }
                if (!t.CanWrite)
                {
                    continue;
                }
                var v = item.GetValue(source, null);
                if (v == null)
                {
                    continue;
                }
                t.SetValue(target, v, null);
            }
        }
    }
}
