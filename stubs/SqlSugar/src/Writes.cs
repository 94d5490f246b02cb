// Stand-in for SqlSugarCore's IInsertable / IUpdateable / IDeleteable: inserts, updates by primary key (only
// the changed columns of a tracked entity), SetColumns/Where updates and Where deletes, run through linq2db
// on the current flow's connection.
using System.Linq.Expressions;
using System.Reflection;
using LinqToDB;

namespace SqlSugar;

public interface IInsertable<T>
{
    Task<int> ExecuteCommandAsync();
    Task<int> ExecuteReturnIdentityAsync();
}

public interface IUpdateable<T>
{
    IUpdateable<T> SetColumns(Expression<Func<T, bool>> columns);
    IUpdateable<T> SetColumns(Expression<Func<T, T>> columns);
    IUpdateable<T> Where(Expression<Func<T, bool>> expression);
    Task<int> ExecuteCommandAsync();
}

public interface IDeleteable<T>
{
    IDeleteable<T> Where(Expression<Func<T, bool>> expression);
    Task<int> ExecuteCommandAsync();
}

internal sealed class InsertableProvider<T>(SqlSugarScope scope, List<T> rows) : IInsertable<T> where T : class, new()
{
    /// <summary>Inserts every row (the identity column is left to the database); returns the row count.</summary>
    public Task<int> ExecuteCommandAsync() => scope.RunAsync(async dc =>
    {
        var n = 0;
        foreach (var r in rows) n += await dc.InsertAsync(r);
        return n;
    });

    /// <summary>Inserts the (first) row and returns its new identity.</summary>
    public Task<int> ExecuteReturnIdentityAsync() => scope.RunAsync(dc => dc.InsertWithInt32IdentityAsync(rows[0]));
}

internal sealed class UpdateableProvider<T>(SqlSugarScope scope, List<T> rows) : IUpdateable<T> where T : class, new()
{
    private readonly ParameterExpression _x = Expression.Parameter(typeof(T), "x");
    private readonly List<MemberBinding> _sets = [];
    private readonly List<Expression<Func<T, bool>>> _wheres = [];

    /// <summary><c>k =&gt; k.A == value</c>: sets column A.</summary>
    public IUpdateable<T> SetColumns(Expression<Func<T, bool>> columns)
    {
        var eq = (BinaryExpression)columns.Body;
        var member = ((MemberExpression)StripConvert(eq.Left)).Member;
        var value = Rebind(columns.Parameters[0], eq.Right);
        _sets.Add(Expression.Bind(member, value.Type == Type(member) ? value : Expression.Convert(value, Type(member))));
        return this;
    }

    /// <summary><c>k =&gt; new T { A = .., B = .. }</c>: sets the listed columns.</summary>
    public IUpdateable<T> SetColumns(Expression<Func<T, T>> columns)
    {
        foreach (var b in ((MemberInitExpression)columns.Body).Bindings.Cast<MemberAssignment>())
            _sets.Add(Expression.Bind(b.Member, Rebind(columns.Parameters[0], b.Expression)));
        return this;
    }

    public IUpdateable<T> Where(Expression<Func<T, bool>> expression)
    {
        _wheres.Add(expression);
        return this;
    }

    public Task<int> ExecuteCommandAsync() => scope.RunAsync(async dc =>
    {
        if (_sets.Count > 0)
        {
            IQueryable<T> q = dc.GetTable<T>();
            foreach (var w in _wheres) q = q.Where(w);
            var setter = Expression.Lambda<Func<T, T>>(Expression.MemberInit(Expression.New(typeof(T)), _sets), _x);
            return await q.UpdateAsync(setter);
        }
        var n = 0;
        foreach (var r in rows)
        {
            var columns = Changed(r);
            n += columns == null
                ? await dc.UpdateAsync(r)
                : await dc.UpdateAsync(r, (_, c) => columns.Contains(c.MemberName));
        }
        return n;
    });

    /// <summary>The columns changed since Tracking(row); null (all columns) when untracked or nothing changed.</summary>
    private HashSet<string>? Changed(T row)
    {
        var old = scope.TakeTracked(row);
        if (old == null) return null;
        var changed = old.Where(kv => !Equals(typeof(T).GetProperty(kv.Key)!.GetValue(row), kv.Value)).Select(kv => kv.Key).ToHashSet();
        return changed.Count > 0 ? changed : null;
    }

    private Expression Rebind(ParameterExpression from, Expression e) => new Rewriter(new() { [from] = _x }).Visit(e);

    private static Expression StripConvert(Expression e) => e is UnaryExpression { NodeType: ExpressionType.Convert } u ? u.Operand : e;

    private static Type Type(MemberInfo m) => m is PropertyInfo p ? p.PropertyType : ((FieldInfo)m).FieldType;
}

internal sealed class DeleteableProvider<T>(SqlSugarScope scope) : IDeleteable<T> where T : class, new()
{
    private readonly List<Expression<Func<T, bool>>> _wheres = [];

    public IDeleteable<T> Where(Expression<Func<T, bool>> expression)
    {
        _wheres.Add(expression);
        return this;
    }

    /// <summary>Deletes the rows matching every Where.</summary>
    public Task<int> ExecuteCommandAsync() => scope.RunAsync(async dc =>
    {
        IQueryable<T> q = dc.GetTable<T>();
        foreach (var w in _wheres) q = q.Where(w);
        return await q.DeleteAsync();
    });
}
