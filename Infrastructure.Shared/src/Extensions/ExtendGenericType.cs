/*
 * Reflection helpers that test whether a type derives from or implements an open generic, and that
 * print a readable generic type name.
 */
using System;
using System.Linq;

namespace Infrastructure.Shared.Extensions;

public static class ExtendGenericType
{
    /// <summary>
    /// check is generic
    /// </summary>
    public static bool HasImplementedRawGeneric(this Type type, Type generic)
    {
        // Interfaces are compared by their generic definition, so List<int> matches
        // typeof(IList<>); a null type throws here, before the loop's null check.
        if (type.GetInterfaces().Any(t => generic == (t.IsGenericType
          ? t.GetGenericTypeDefinition()
          : t)))
            return true;


        // Then the type itself and each base class are checked; object is never matched.
        while (type != null && type != typeof(object))
        {
            var cur = type.IsGenericType
                ? type.GetGenericTypeDefinition()
                : type;
            if (generic == cur)
            {
                return true;
            }
            type = type.BaseType;
        }
        return false;
    }

    /// <summary>
    /// get object type generic argument name
    /// </summary>
    public static string GetGenericTypeName(this Type type)
    {
        string typeName = String.Empty;

        if (type.IsGenericType)
        {
            string genericTypes = String.Join(",", type.GetGenericArguments().Select(t => t.Name).ToArray());
            // Drops the arity suffix from the name, so Dictionary<string,int> gives
            // "Dictionary<String,Int32>"; arguments use Name, so a nested List<int> argument shows
            // as "List`1".
            typeName = $"{type.Name.Remove(type.Name.IndexOf('`', StringComparison.OrdinalIgnoreCase))}<{genericTypes}>";
        }
        else
        {
            typeName = type.Name;
        }

        return typeName;
    }

    /// <summary>
    /// get object type generic argument name
    /// </summary>
    public static string GetGenericTypeName(this object @object)
    {
        return GetGenericTypeName(@object.GetType());
    }
}
