// Stand-in for SqlSugarCore's ISqlSugarClient / SqlSugarScope: one client shared by every request. Queries and
// writes go through linq2db (MySqlConnector) against MySQL/MariaDB. Each async flow has its own connection
// and transaction (AsyncLocal): outside a transaction every call takes a pooled connection and gives it back;
// between BeginTran and CommitTran/RollbackTran every call of that flow (also in awaited methods it calls)
// uses the transaction's connection, and parallel flows never see it.
using System.Runtime.CompilerServices;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.DataProvider.MySql;
using LinqToDB.DataProvider.SqlServer;

namespace SqlSugar;

public interface ISqlSugarClient : IDisposable
{
    ConnectionConfig CurrentConnectionConfig { get; }
    IAdo Ado { get; }
    IDbMaintenance DbMaintenance { get; }
    ISugarQueryable<T> Queryable<T>();
    ISugarQueryable<T> QueryableWithAttr<T>();
    ISugarQueryable<T, T2> Queryable<T, T2>(System.Linq.Expressions.Expression<Func<T, T2, JoinQueryInfos>> joinExpression);
    IInsertable<T> Insertable<T>(T insertObj) where T : class, new();
    IInsertable<T> Insertable<T>(List<T> insertObjs) where T : class, new();
    IUpdateable<T> Updateable<T>(T updateObj) where T : class, new();
    IUpdateable<T> Updateable<T>() where T : class, new();
    IDeleteable<T> Deleteable<T>() where T : class, new();
    void Tracking<T>(T data) where T : class, new();
    void Close();
}

public class SqlSugarScope : ISqlSugarClient
{
    private sealed class FlowTran
    {
        public DataConnection? Dc;
        public int Depth;
    }

    private readonly AsyncLocal<FlowTran?> _flow = new();
    private readonly DataOptions? _options;
    private readonly string? _unavailable;
    private readonly ConditionalWeakTable<object, Dictionary<string, object?>> _tracked = new();

    public SqlSugarScope(ConnectionConfig config) : this([config])
    {
    }

    public SqlSugarScope(List<ConnectionConfig> configs)
    {
        CurrentConnectionConfig = configs[0];
        var c = CurrentConnectionConfig;
        Mapping = SugarMapping.Create(c.ConfigureExternalServices);
        if (c.DbType == DbType.MySql)
        {
            _options = new DataOptions()
                .UseMySql(c.ConnectionString, MySqlVersion.AutoDetect, MySqlProvider.MySqlConnector)
                .UseMappingSchema(Mapping)
                .UseCompareNulls(CompareNulls.LikeSql);
        }
        else if (c.DbType == DbType.SqlServer)
        {
            // The old system's database, read by the data migration.
            _options = new DataOptions()
                .UseSqlServer(c.ConnectionString, SqlServerVersion.AutoDetect, SqlServerProvider.MicrosoftDataSqlClient)
                .UseMappingSchema(Mapping)
                .UseCompareNulls(CompareNulls.LikeSql);
        }
        else
        {
            // Access (Jet OLE DB) and the rest have no provider here: the client is made, and its first use
            // throws, as a failed connection does.
            _unavailable = $"SqlSugar stand-in: DbType.{c.DbType} is not available on this machine (MySql/MariaDB and SqlServer only).";
        }
        Ado = new AdoProvider(this);
        DbMaintenance = new DbMaintenanceProvider(this);
    }

    public ConnectionConfig CurrentConnectionConfig { get; }
    internal LinqToDB.Mapping.MappingSchema Mapping { get; }
    public IAdo Ado { get; }
    public IDbMaintenance DbMaintenance { get; }

    public ISugarQueryable<T> Queryable<T>() =>
        new SugarQueryable<T>(new QueryPlan(this, typeof(T), 1, dc => QueryPlan.Table(dc, typeof(T))));

    public ISugarQueryable<T> QueryableWithAttr<T>() => Queryable<T>();

    public ISugarQueryable<T, T2> Queryable<T, T2>(System.Linq.Expressions.Expression<Func<T, T2, JoinQueryInfos>> joinExpression)
    {
        var info = (System.Linq.Expressions.NewExpression)joinExpression.Body;
        var type = System.Linq.Expressions.Expression.Lambda<Func<JoinType>>(info.Arguments[0]).Compile()();
        var on = System.Linq.Expressions.Expression.Lambda<Func<T, T2, bool>>(info.Arguments[1], joinExpression.Parameters);
        return type == JoinType.Inner ? Queryable<T>().InnerJoin(on) : Queryable<T>().LeftJoin(on);
    }

    public IInsertable<T> Insertable<T>(T insertObj) where T : class, new() => new InsertableProvider<T>(this, [insertObj]);
    public IInsertable<T> Insertable<T>(List<T> insertObjs) where T : class, new() => new InsertableProvider<T>(this, insertObjs);
    public IUpdateable<T> Updateable<T>(T updateObj) where T : class, new() => new UpdateableProvider<T>(this, [updateObj]);
    public IUpdateable<T> Updateable<T>() where T : class, new() => new UpdateableProvider<T>(this, []);
    public IDeleteable<T> Deleteable<T>() where T : class, new() => new DeleteableProvider<T>(this);

    /// <summary>Remembers the entity's current values; a later Updateable of it writes only the columns that changed.</summary>
    public void Tracking<T>(T data) where T : class, new()
    {
        _tracked.AddOrUpdate(data, typeof(T).GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
            .ToDictionary(p => p.Name, p => p.GetValue(data)));
    }

    internal Dictionary<string, object?>? TakeTracked(object data) =>
        _tracked.TryGetValue(data, out var v) && _tracked.Remove(data) ? v : null;

    /// <summary>Ends nothing that another flow uses; pooled connections are given back after each call.</summary>
    public void Close()
    {
    }

    public void Dispose()
    {
    }

    // ---- connections and transactions of the current async flow ----

    internal DataConnection NewConnection()
    {
        if (_unavailable != null) throw new NotSupportedException(_unavailable);
        return new DataConnection(_options!);
    }

    internal DataConnection? Current => _flow.Value?.Dc;

    internal async Task<TR> RunAsync<TR>(Func<DataConnection, Task<TR>> work)
    {
        var dc = Current;
        if (dc != null) return await work(dc);
        await using var own = NewConnection();
        return await work(own);
    }

    internal TR Run<TR>(Func<DataConnection, TR> work)
    {
        var dc = Current;
        if (dc != null) return work(dc);
        using var own = NewConnection();
        return work(own);
    }

    /// <summary>Starts the flow's transaction, or counts one level deeper when it has one.</summary>
    internal void BeginTran()
    {
        var f = _flow.Value;
        if (f?.Dc != null)
        {
            f.Depth++;
            return;
        }
        var dc = NewConnection();
        dc.BeginTransaction();
        _flow.Value = new FlowTran { Dc = dc, Depth = 1 };
    }

    /// <summary>Commits when the outermost level commits.</summary>
    internal void CommitTran()
    {
        var f = _flow.Value;
        if (f?.Dc == null) return;
        if (--f.Depth > 0) return;
        var dc = f.Dc;
        f.Dc = null;
        try { dc.CommitTransaction(); }
        finally { dc.Dispose(); }
    }

    /// <summary>Rolls the whole transaction back at any level; the outer levels' commit then does nothing.</summary>
    internal void RollbackTran()
    {
        var f = _flow.Value;
        if (f?.Dc == null) return;
        var dc = f.Dc;
        f.Dc = null;
        f.Depth = 0;
        try { dc.RollbackTransaction(); }
        finally { dc.Dispose(); }
    }
}
