/*
 * Builds a method's full name from its declaring type's FullName and its own name, such as
 * "System.String.Concat", or just the name when there is no declaring type.
 */
using System.Reflection;

namespace Infrastructure.Shared.Extensions;

public static class ExtendMethodInfo
{
    /// <summary>
    /// 命名空間.類別名.方法名
    /// </summary>
    public static string GetFullName(this MethodInfo method)
    {
        if (method.DeclaringType == null)
            return $"{method.Name}";
        return $"{method.DeclaringType.FullName}.{method.Name}";
    }
}
