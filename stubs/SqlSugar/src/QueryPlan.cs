// Stand-in for SqlSugarCore's query builder: a SqlSugar query (tables, joins, Where, OrderBy, GroupBy,
// Select) is kept as a plan that changes in place and is turned into a linq2db IQueryable only when it
// runs, on the connection of the current flow. Joined rows are carried in J2..J6 (P1..Pn = the tables);
// a lambda (a,b,..) => body is rewritten to j => body with a = j.P1, b = j.P2, ...
using System.Linq.Expressions;
using System.Reflection;
using LinqToDB;
using LinqToDB.Async;
using LinqToDB.Data;

namespace SqlSugar;

internal sealed class QueryPlan(SqlSugarScope scope, Type carrier, int tables, Func<DataConnection, IQueryable> source)
{
    public SqlSugarScope Scope { get; } = scope;
    public Type Carrier { get; } = carrier;
    public int Tables { get; } = tables;
    public Func<DataConnection, IQueryable> Source { get; } = source;
    private List<LambdaExpression> _wheres = [];
    private List<(LambdaExpression Key, bool Desc)> _orders = [];
    public LambdaExpression? GroupKey { get; private set; }

    public QueryPlan Clone() => new(Scope, Carrier, Tables, Source) { _wheres = [.. _wheres], _orders = [.. _orders], GroupKey = GroupKey };

    public void Where(LambdaExpression user) => _wheres.Add(OnCarrier(user));

    /// <summary>Adds order keys; an anonymous object <c>new { a.X, b.Y }</c> gives one key per member.</summary>
    public void OrderBy(LambdaExpression user, bool desc)
    {
        var key = OnCarrier(user);
        var body = StripObject(key.Body);
        if (body is NewExpression n && n.Type.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
            foreach (var a in n.Arguments) _orders.Add((Expression.Lambda(a, key.Parameters), desc));
        else
            _orders.Add((Expression.Lambda(body, key.Parameters), desc));
    }

    /// <summary>Orders by a field list such as "Id" or "Name desc, Id" (property names of the row).</summary>
    public void OrderBy(string fields)
    {
        foreach (var part in fields.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var words = part.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var row = Tables == 1 ? Carrier : Carrier.GetProperty("P1")!.PropertyType;
            var prop = row.GetProperty(words[0].Trim('`', '[', ']'), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                       ?? throw new ArgumentException($"{row.Name} has no property {words[0]}.");
            var x = Expression.Parameter(row, "x");
            OrderBy(Expression.Lambda(Expression.Property(x, prop), x), words.Length > 1 && words[1].Equals("desc", StringComparison.OrdinalIgnoreCase));
        }
    }

    public void GroupBy(LambdaExpression user)
    {
        var key = OnCarrier(user);
        GroupKey = Expression.Lambda(StripObject(key.Body), key.Parameters);
    }

    private static Expression StripObject(Expression e) =>
        e is UnaryExpression { NodeType: ExpressionType.Convert } u && e.Type == typeof(object) ? u.Operand : e;

    /// <summary>(a,b,..) => body  becomes  j => body with the i-th parameter replaced by j.Pi (by j itself for one table).</summary>
    public LambdaExpression OnCarrier(LambdaExpression user)
    {
        var j = Expression.Parameter(Carrier, "j");
        var map = new Dictionary<ParameterExpression, Expression>();
        for (var i = 0; i < user.Parameters.Count; i++)
            map[user.Parameters[i]] = Tables == 1 ? j : Expression.Property(j, "P" + (i + 1));
        return Expression.Lambda(new Rewriter(map).Visit(user.Body), j);
    }

    /// <summary>The filtered, ordered query of carriers on the given connection.</summary>
    public IQueryable Build(DataConnection dc)
    {
        var q = Source(dc);
        foreach (var w in _wheres) q = Call(q, nameof(Queryable.Where), [Carrier], w);
        for (var i = 0; i < _orders.Count; i++)
        {
            var (key, desc) = _orders[i];
            var name = i == 0 ? (desc ? nameof(Queryable.OrderByDescending) : nameof(Queryable.OrderBy))
                              : (desc ? nameof(Queryable.ThenByDescending) : nameof(Queryable.ThenBy));
            q = Call(q, name, [Carrier, key.ReturnType], key);
        }
        return q;
    }

    /// <summary>The query projected by a user lambda over the tables, grouped first when GroupBy was called.</summary>
    public IQueryable BuildSelect(DataConnection dc, LambdaExpression user)
    {
        var q = Build(dc);
        var sel = OnCarrier(user);
        if (GroupKey == null) return Call(q, nameof(Queryable.Select), [Carrier, sel.ReturnType], sel);
        q = Call(q, nameof(Queryable.GroupBy), [Carrier, GroupKey.ReturnType], GroupKey);
        var g = Expression.Parameter(typeof(IGrouping<,>).MakeGenericType(GroupKey.ReturnType, Carrier), "g");
        var body = new GroupRewriter(GroupKey, g, Carrier).Visit(new Rewriter(new() { [sel.Parameters[0]] = GroupKey.Parameters[0] }).Visit(sel.Body));
        var lambda = Expression.Lambda(body, g);
        return Call(q, nameof(Queryable.Select), [g.Type, lambda.ReturnType], lambda);
    }

    private static readonly MethodInfo GetTable = typeof(DataExtensions).GetMethod(nameof(DataExtensions.GetTable), 1, [typeof(IDataContext)])!;

    /// <summary>dc.GetTable&lt;T&gt;() for a type known at run time.</summary>
    public static IQueryable Table(DataConnection dc, Type type) => (IQueryable)GetTable.MakeGenericMethod(type).Invoke(null, [dc])!;

    private static IQueryable Call(IQueryable q, string name, Type[] types, LambdaExpression arg) =>
        q.Provider.CreateQuery(Expression.Call(typeof(Queryable), name, types, q.Expression, Expression.Quote(arg)));

    // ---- running ----

    public Task<List<T>> ToListAsync<T>(Func<DataConnection, IQueryable<T>> query) =>
        Scope.RunAsync(dc => query(dc).ToListAsync());

    public Task<List<T>> ToPageListAsync<T>(Func<DataConnection, IQueryable<T>> query, int pageNumber, int pageSize, RefAsync<int>? total) =>
        Scope.RunAsync(async dc =>
        {
            var q = query(dc);
            if (total != null) total.Value = await q.CountAsync();
            var page = pageNumber < 1 ? 1 : pageNumber;
            return await q.Skip((page - 1) * pageSize).Take(pageSize).ToListAsync();
        });

    public Task<T> FirstAsync<T>(Func<DataConnection, IQueryable<T>> query) =>
        Scope.RunAsync(async dc => (await query(dc).FirstOrDefaultAsync())!);

    /// <summary>The one row, null for none; more than one throws.</summary>
    public Task<T> SingleAsync<T>(Func<DataConnection, IQueryable<T>> query) =>
        Scope.RunAsync(async dc => (await query(dc).SingleOrDefaultAsync())!);

    public Task<int> CountAsync<T>(Func<DataConnection, IQueryable<T>> query) => Scope.RunAsync(dc => query(dc).CountAsync());

    public Task<bool> AnyAsync<T>(Func<DataConnection, IQueryable<T>> query) => Scope.RunAsync(dc => query(dc).AnyAsync());
}

/// <summary>Replaces parameters, and SqlFunc.DateDiff with linq2db's Sql.DateDiff.</summary>
internal sealed class Rewriter(Dictionary<ParameterExpression, Expression> map) : ExpressionVisitor
{
    protected override Expression VisitParameter(ParameterExpression node) => map.TryGetValue(node, out var e) ? e : node;

    protected override Expression VisitMethodCall(MethodCallExpression node)
    {
        if (node.Method.DeclaringType == typeof(SqlFunc) && node.Method.Name == nameof(SqlFunc.DateDiff))
        {
            var part = Expression.Lambda<Func<DateType>>(node.Arguments[0]).Compile()();
            var sqlPart = Enum.Parse<Sql.DateParts>(part.ToString());
            var a = Expression.Convert(Visit(node.Arguments[1]), typeof(DateTime?));
            var b = Expression.Convert(Visit(node.Arguments[2]), typeof(DateTime?));
            var call = Expression.Call(typeof(Sql).GetMethod(nameof(Sql.DateDiff), [typeof(Sql.DateParts), typeof(DateTime?), typeof(DateTime?)])!,
                Expression.Constant(sqlPart), a, b);
            return Expression.Convert(call, typeof(int));
        }
        return base.VisitMethodCall(node);
    }
}

/// <summary>In a Select after GroupBy: key members become g.Key.Member, SqlFunc.AggregateCount(x) becomes g.Count().</summary>
internal sealed class GroupRewriter(LambdaExpression key, ParameterExpression g, Type carrier) : ExpressionVisitor
{
    private readonly Expression _key = Expression.Property(g, "Key");

    public override Expression? Visit(Expression? node)
    {
        if (node == null) return null;
        var text = node.ToString();
        if (key.Body is NewExpression n && n.Members != null)
        {
            for (var i = 0; i < n.Arguments.Count; i++)
                if (n.Arguments[i].Type == node.Type && n.Arguments[i].ToString() == text)
                    return Expression.MakeMemberAccess(_key, n.Members[i]);
        }
        else if (key.Body.Type == node.Type && key.Body.ToString() == text)
            return _key;
        return base.Visit(node);
    }

    protected override Expression VisitMethodCall(MethodCallExpression node)
    {
        if (node.Method.DeclaringType == typeof(SqlFunc) && node.Method.Name == nameof(SqlFunc.AggregateCount))
            return Expression.Call(typeof(Enumerable), nameof(Enumerable.Count), [carrier], g);
        return base.VisitMethodCall(node);
    }
}
