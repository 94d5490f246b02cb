// Stand-in for SqlSugarCore's mapping: table = class name, column = property name, get-only properties
// are no columns, and the project's ConfigureExternalServices callbacks (EntityService, EntityNameService)
// decide key, identity, ignored columns and table name. Handed to linq2db as a metadata reader.
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using LinqToDB;
using LinqToDB.Mapping;
using LinqToDB.Metadata;

namespace SqlSugar;

internal sealed class SugarMetadataReader(ConfigureExternalServices? services) : IMetadataReader
{
    private readonly string _id = "SqlSugar." + Guid.NewGuid().ToString("N");
    private readonly ConcurrentDictionary<Type, MappingAttribute[]> _types = new();
    private readonly ConcurrentDictionary<(Type, MemberInfo), MappingAttribute[]> _members = new();

    private static bool Skip(Type type) =>
        typeof(IJoinRow).IsAssignableFrom(type) || type.IsDefined(typeof(CompilerGeneratedAttribute), false) || type.IsPrimitive || type == typeof(string);

    public MappingAttribute[] GetAttributes(Type type) => _types.GetOrAdd(type, t =>
    {
        if (Skip(t) || services?.EntityNameService == null) return [];
        var info = new EntityInfo { EntityName = t.Name, DbTableName = t.Name, Type = t };
        services.EntityNameService(t, info);
        return info.DbTableName != t.Name ? [new TableAttribute(info.DbTableName) { IsColumnAttributeRequired = false }] : [];
    });

    public MappingAttribute[] GetAttributes(Type type, MemberInfo memberInfo) => _members.GetOrAdd((type, memberInfo), k =>
    {
        if (Skip(k.Item1) || k.Item2 is not PropertyInfo p) return [];
        var column = new EntityColumnInfo
        {
            PropertyInfo = p,
            PropertyName = p.Name,
            DbColumnName = p.Name,
            EntityName = k.Item1.Name,
            IsNullable = !p.PropertyType.IsValueType || Nullable.GetUnderlyingType(p.PropertyType) != null,
            IsIgnore = p.SetMethod is not { IsPublic: true } || p.GetIndexParameters().Length > 0,
        };
        services?.EntityService?.Invoke(p, column);
        if (column.IsIgnore) return [new NotColumnAttribute()];
        var list = new List<MappingAttribute>();
        if (column.DbColumnName != p.Name) list.Add(new ColumnAttribute(column.DbColumnName));
        if (column.IsPrimarykey) list.Add(new PrimaryKeyAttribute());
        if (column.IsIdentity) list.Add(new IdentityAttribute());
        return list.ToArray();
    });

    public MemberInfo[] GetDynamicColumns(Type type) => [];

    public string GetObjectID() => _id;
}

internal static class SugarMapping
{
    /// <summary>The linq2db mapping of one client: the metadata reader plus TIME ↔ TimeOnly conversions.</summary>
    public static MappingSchema Create(ConfigureExternalServices? services)
    {
        var ms = new MappingSchema();
        ms.AddMetadataReader(new SugarMetadataReader(services));
        ms.SetDataType(typeof(TimeOnly), DataType.Time);
        ms.SetDataType(typeof(TimeOnly?), DataType.Time);
        ms.SetConvertExpression<TimeSpan, TimeOnly>(t => TimeOnly.FromTimeSpan(t));
        ms.SetConvertExpression<TimeSpan?, TimeOnly?>(t => t == null ? null : TimeOnly.FromTimeSpan(t.Value));
        ms.SetConvertExpression<TimeOnly, LinqToDB.Data.DataParameter>(t => new LinqToDB.Data.DataParameter(null, t.ToTimeSpan(), DataType.Time));
        ms.SetConvertExpression<TimeOnly?, LinqToDB.Data.DataParameter>(t => new LinqToDB.Data.DataParameter(null, t == null ? null : t.Value.ToTimeSpan(), DataType.Time));
        return ms;
    }

    /// <summary>Plain value conversion for raw SQL rows and parameters.</summary>
    public static object? To(object? value, Type type)
    {
        if (value == null || value is DBNull) return null;
        var t = Nullable.GetUnderlyingType(type) ?? type;
        if (t.IsInstanceOfType(value)) return value;
        var inv = CultureInfo.InvariantCulture;
        if (t.IsEnum) return value is string s ? Enum.Parse(t, s, true) : Enum.ToObject(t, Convert.ToInt64(value, inv));
        if (t == typeof(TimeOnly))
            return value switch { TimeSpan ts => TimeOnly.FromTimeSpan(ts), DateTime d => TimeOnly.FromDateTime(d), _ => TimeOnly.Parse(value.ToString()!, inv) };
        if (t == typeof(TimeSpan))
            return value switch { TimeOnly to => to.ToTimeSpan(), DateTime d => d.TimeOfDay, _ => TimeSpan.Parse(value.ToString()!, inv) };
        if (t == typeof(DateOnly))
            return value switch { DateTime d => DateOnly.FromDateTime(d), _ => DateOnly.Parse(value.ToString()!, inv) };
        if (t == typeof(Guid)) return value is byte[] b ? new Guid(b) : Guid.Parse(value.ToString()!);
        if (t == typeof(bool) && value is string bs) return bs == "1" || bool.Parse(bs);
        if (t == typeof(string)) return value is DateTime dt ? dt.ToString("yyyy-MM-dd HH:mm:ss", inv) : Convert.ToString(value, inv);
        if (t == typeof(DateTime) && value is DateTimeOffset dto) return dto.DateTime;
        return Convert.ChangeType(value, t, inv);
    }

    public static bool IsScalar(Type type)
    {
        var t = Nullable.GetUnderlyingType(type) ?? type;
        return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(DateTimeOffset)
               || t == typeof(Guid) || t == typeof(TimeSpan) || t == typeof(TimeOnly) || t == typeof(DateOnly) || t == typeof(byte[]);
    }
}
