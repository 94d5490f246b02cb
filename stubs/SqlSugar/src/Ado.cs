// Stand-in for SqlSugarCore's IAdo (raw SQL) and IDbMaintenance (schema checks). Commands run on the
// current flow's connection and transaction (see SqlSugarScope); rows are mapped to properties by column
// name, ignoring case, the first of duplicated columns winning; extra columns are left out.
using System.Data;
using System.Data.Common;
using LinqToDB.Data;

namespace SqlSugar;

public interface IAdo
{
    IDbConnection Connection { get; }
    void BeginTran();
    void CommitTran();
    void RollbackTran();
    Task BeginTranAsync();
    Task CommitTranAsync();
    Task RollbackTranAsync();
    Task<List<T>> SqlQueryAsync<T>(string sql, object? parameters = null);
    Task<List<T>> SqlQueryAsync<T>(string sql, params SugarParameter[] parameters);
    Task<int> ExecuteCommandAsync(string sql, object? parameters = null);
    Task<int> ExecuteCommandAsync(string sql, params SugarParameter[] parameters);
    Task<int> GetIntAsync(string sql, object? parameters = null);
    Task<DataTable> GetDataTableAsync(string sql, object? parameters = null);
    int GetInt(string sql, object? parameters = null);
    int ExecuteCommand(string sql, object? parameters = null);
}

internal sealed class AdoProvider(SqlSugarScope scope) : IAdo
{
    /// <summary>The transaction's connection, else an unopened one of the configured string (for its Database).</summary>
    public IDbConnection Connection =>
        scope.Current?.OpenDbConnection() ?? (scope.CurrentConnectionConfig.DbType == DbType.SqlServer
            ? new Microsoft.Data.SqlClient.SqlConnection(scope.CurrentConnectionConfig.ConnectionString)
            : new MySqlConnector.MySqlConnection(scope.CurrentConnectionConfig.ConnectionString));

    public void BeginTran() => scope.BeginTran();
    public void CommitTran() => scope.CommitTran();
    public void RollbackTran() => scope.RollbackTran();

    // Not async on purpose: the flow's transaction must be set in the caller's own context.
    public Task BeginTranAsync() { scope.BeginTran(); return Task.CompletedTask; }
    public Task CommitTranAsync() { scope.CommitTran(); return Task.CompletedTask; }
    public Task RollbackTranAsync() { scope.RollbackTran(); return Task.CompletedTask; }

    public Task<List<T>> SqlQueryAsync<T>(string sql, params SugarParameter[] parameters) => SqlQueryAsync<T>(sql, (object)parameters);

    public Task<List<T>> SqlQueryAsync<T>(string sql, object? parameters = null) =>
        scope.RunAsync(async dc =>
        {
            await using var cmd = Command(dc, sql, parameters);
            await using var reader = await cmd.ExecuteReaderAsync();
            return Read<T>(reader);
        });

    public Task<int> ExecuteCommandAsync(string sql, params SugarParameter[] parameters) => ExecuteCommandAsync(sql, (object)parameters);

    public Task<int> ExecuteCommandAsync(string sql, object? parameters = null) =>
        scope.RunAsync(async dc =>
        {
            await using var cmd = Command(dc, sql, parameters);
            return await cmd.ExecuteNonQueryAsync();
        });

    public Task<int> GetIntAsync(string sql, object? parameters = null) =>
        scope.RunAsync(async dc =>
        {
            await using var cmd = Command(dc, sql, parameters);
            return Convert.ToInt32(await cmd.ExecuteScalarAsync() is { } v and not DBNull ? v : 0);
        });

    public Task<DataTable> GetDataTableAsync(string sql, object? parameters = null) =>
        scope.RunAsync(async dc =>
        {
            await using var cmd = Command(dc, sql, parameters);
            await using var reader = await cmd.ExecuteReaderAsync();
            var table = new DataTable();
            table.Load(reader);
            return table;
        });

    public int GetInt(string sql, object? parameters = null) =>
        scope.Run(dc =>
        {
            using var cmd = Command(dc, sql, parameters);
            return Convert.ToInt32(cmd.ExecuteScalar() is { } v and not DBNull ? v : 0);
        });

    public int ExecuteCommand(string sql, object? parameters = null) =>
        scope.Run(dc =>
        {
            using var cmd = Command(dc, sql, parameters);
            return cmd.ExecuteNonQuery();
        });

    private static DbCommand Command(DataConnection dc, string sql, object? parameters)
    {
        var cn = dc.OpenDbConnection();
        var cmd = cn.CreateCommand();
        cmd.CommandText = sql;
        cmd.Transaction = dc.Transaction;
        foreach (var (name, value) in Parameters(parameters))
        {
            var p = cmd.CreateParameter();
            p.ParameterName = name.StartsWith('@') ? name : "@" + name;
            p.Value = value switch
            {
                null => DBNull.Value,
                TimeOnly t => t.ToTimeSpan(),
                Enum e => Convert.ToInt64(e),
                _ => value
            };
            cmd.Parameters.Add(p);
        }
        return cmd;
    }

    private static IEnumerable<(string, object?)> Parameters(object? parameters) => parameters switch
    {
        null => [],
        SugarParameter p => [(p.ParameterName, p.Value)],
        IEnumerable<SugarParameter> ps => ps.Select(p => (p.ParameterName, p.Value)),
        IDictionary<string, object?> d => d.Select(kv => (kv.Key, kv.Value)),
        _ => parameters.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
            .Select(p => (p.Name, p.GetValue(parameters)))
    };

    private static List<T> Read<T>(DbDataReader reader)
    {
        var list = new List<T>();
        if (SugarMapping.IsScalar(typeof(T)))
        {
            while (reader.Read()) list.Add((T)SugarMapping.To(reader.GetValue(0), typeof(T))!);
            return list;
        }
        var props = typeof(T).GetProperties().Where(p => p.SetMethod is { IsPublic: true } && p.GetIndexParameters().Length == 0)
            .GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
        var columns = new List<(int, System.Reflection.PropertyInfo)>();
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        for (var i = 0; i < reader.FieldCount; i++)
        {
            var name = reader.GetName(i);
            if (seen.Add(name) && props.TryGetValue(name, out var prop)) columns.Add((i, prop));
        }
        while (reader.Read())
        {
            var row = Activator.CreateInstance<T>();
            foreach (var (i, prop) in columns)
            {
                if (reader.IsDBNull(i)) continue;
                var raw = reader.GetValue(i);
                try { prop.SetValue(row, SugarMapping.To(raw, prop.PropertyType)); }
                catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException)
                {
                    throw new InvalidCastException($"Column {reader.GetName(i)} ({raw.GetType().Name}) cannot be read into {typeof(T).Name}.{prop.Name} ({prop.PropertyType.Name}).", e);
                }
            }
            list.Add(row);
        }
        return list;
    }
}

public interface IDbMaintenance
{
    bool IsAnyTable(string tableName, bool isCache = true);
    bool IsAnyColumn(string tableName, string column, bool isCache = true);
    bool DropIndex(string indexName, string tableName);
}

internal sealed class DbMaintenanceProvider(SqlSugarScope scope) : IDbMaintenance
{
    // SQL Server's INFORMATION_SCHEMA views cover the current database only; MySQL's cover every schema.
    private string InDb => scope.CurrentConnectionConfig.DbType == DbType.SqlServer ? "1 = 1" : "TABLE_SCHEMA = DATABASE()";

    public bool IsAnyTable(string tableName, bool isCache = true) =>
        scope.Ado.GetInt($"SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE {InDb} AND LOWER(TABLE_NAME) = LOWER(@t)",
            new { t = tableName }) > 0;

    public bool IsAnyColumn(string tableName, string column, bool isCache = true) =>
        scope.Ado.GetInt($"SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE {InDb} AND LOWER(TABLE_NAME) = LOWER(@t) AND LOWER(COLUMN_NAME) = LOWER(@c)",
            new { t = tableName, c = column }) > 0;

    /// <summary>Drops the index; a missing index or table throws.</summary>
    public bool DropIndex(string indexName, string tableName)
    {
        scope.Ado.ExecuteCommand($"ALTER TABLE `{tableName.Replace("`", "``")}` DROP INDEX `{indexName.Replace("`", "``")}`");
        return true;
    }
}
