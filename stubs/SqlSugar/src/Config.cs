// Stand-in for SqlSugarCore (namespace SqlSugar): connection settings, mapping callbacks and the small
// helper types (enums, RefAsync, SugarParameter, JoinQueryInfos) the code calls.
using System.Reflection;

namespace SqlSugar;

public enum DbType { MySql, SqlServer, Access }

public enum LanguageType { English }

public enum OrderByType { Asc, Desc }

public enum JoinType { Inner, Left }

public enum DateType { Year, Month, Day, Hour, Minute, Second }

public class ConnMoreSettings
{
}

public class EntityInfo
{
    public string EntityName { get; set; } = "";
    public string DbTableName { get; set; } = "";
    public Type Type { get; set; } = typeof(object);
}

public class EntityColumnInfo
{
    public PropertyInfo PropertyInfo { get; set; } = null!;
    public string PropertyName { get; set; } = "";
    public string DbColumnName { get; set; } = "";
    public string EntityName { get; set; } = "";
    public bool IsPrimarykey { get; set; }
    public bool IsIdentity { get; set; }
    public bool IsIgnore { get; set; }
    public bool IsNullable { get; set; }
}

public class ConfigureExternalServices
{
    /// <summary>Called once per property of a mapped class; may mark the key, the identity, or ignore it.</summary>
    public Action<PropertyInfo, EntityColumnInfo>? EntityService { get; set; }

    /// <summary>Called once per mapped class; may change <see cref="EntityInfo.DbTableName"/>.</summary>
    public Action<Type, EntityInfo>? EntityNameService { get; set; }
}

public class ConnectionConfig
{
    public object? ConfigId { get; set; }
    public DbType DbType { get; set; }
    public string ConnectionString { get; set; } = "";
    public bool IsAutoCloseConnection { get; set; }
    public LanguageType LanguageType { get; set; }
    public ConnMoreSettings? MoreSettings { get; set; }
    public ConfigureExternalServices? ConfigureExternalServices { get; set; }
}

/// <summary>Assemblies holding extra database providers (set by the server for Access).</summary>
public static class InstanceFactory
{
    public static Assembly[] CustomAssemblies { get; set; } = [];
}

/// <summary>A value an async method fills in for its caller (the total row count of a paged query).</summary>
public class RefAsync<T>
{
    public RefAsync() { }
    public RefAsync(T value) { Value = value; }
    public T Value { get; set; } = default!;
    public static implicit operator RefAsync<T>(T value) => new(value);
    public static implicit operator T(RefAsync<T> value) => value.Value;
    public override string? ToString() => Value?.ToString();
}

public class SugarParameter
{
    public SugarParameter(string name, object? value)
    {
        ParameterName = name;
        Value = value;
    }
    public string ParameterName { get; set; }
    public object? Value { get; set; }
}

/// <summary>The join of the old two-table form <c>Queryable&lt;A,B&gt;((a,b) =&gt; new JoinQueryInfos(JoinType.Left, a.X == b.Y))</c>.</summary>
public class JoinQueryInfos
{
    public JoinQueryInfos(JoinType joinType, bool on) { JoinType = joinType; }
    public JoinType JoinType { get; }
}
