// Stand-in for SqlSugarCore's ISugarQueryable<T> (one table) and the joins started from it. Where, OrderBy and
// GroupBy change this query in place and return it (SqlSugar's builder semantics); Select gives a new query.
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Data;

namespace SqlSugar;

public interface ISugarQueryable<T>
{
    ISugarQueryable<T> Where(Expression<Func<T, bool>> expression);
    ISugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T> OrderBy(string orderByFields);
    ISugarQueryable<T> OrderByDescending(Expression<Func<T, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression);
    ISugarQueryable<T, T2> InnerJoin<T2>(Expression<Func<T, T2, bool>> joinExpression);
    ISugarQueryable<T, T2> LeftJoin<T2>(Expression<Func<T, T2, bool>> joinExpression);
    Task<List<T>> ToListAsync();
    Task<List<T>> ToPageListAsync(int pageNumber, int pageSize);
    Task<List<T>> ToPageListAsync(int pageNumber, int pageSize, RefAsync<int> totalNumber);
    Task<T> FirstAsync();
    Task<T> SingleAsync();
    Task<int> CountAsync();
    Task<bool> AnyAsync();
}

internal sealed class SugarQueryable<T>(QueryPlan plan) : ISugarQueryable<T>
{
    internal readonly QueryPlan plan = plan;
    public ISugarQueryable<T> Where(Expression<Func<T, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { plan.OrderBy(expression, type == OrderByType.Desc); return this; }
    public ISugarQueryable<T> OrderBy(string orderByFields) { plan.OrderBy(orderByFields); return this; }
    public ISugarQueryable<T> OrderByDescending(Expression<Func<T, object>> expression) { plan.OrderBy(expression, true); return this; }

    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression)
    {
        var p = plan.Clone();
        return new SugarQueryable<TResult>(new QueryPlan(p.Scope, typeof(TResult), 1, dc => p.BuildSelect(dc, expression)));
    }

    public ISugarQueryable<T, T2> InnerJoin<T2>(Expression<Func<T, T2, bool>> joinExpression) =>
        new SugarQueryable<T, T2>(Joins.Join<T, T2, J2<T, T2>>(plan, joinExpression, false, (o, i) => new J2<T, T2> { P1 = o, P2 = i }));

    public ISugarQueryable<T, T2> LeftJoin<T2>(Expression<Func<T, T2, bool>> joinExpression) =>
        new SugarQueryable<T, T2>(Joins.Join<T, T2, J2<T, T2>>(plan, joinExpression, true, (o, i) => new J2<T, T2> { P1 = o, P2 = i }));

    private IQueryable<T> Rows(DataConnection dc) => (IQueryable<T>)plan.Build(dc);
    public Task<List<T>> ToListAsync() => plan.ToListAsync(Rows);
    public Task<List<T>> ToPageListAsync(int pageNumber, int pageSize) => plan.ToPageListAsync(Rows, pageNumber, pageSize, null);
    public Task<List<T>> ToPageListAsync(int pageNumber, int pageSize, RefAsync<int> totalNumber) => plan.ToPageListAsync(Rows, pageNumber, pageSize, totalNumber);
    public Task<T> FirstAsync() => plan.FirstAsync(Rows);
    public Task<T> SingleAsync() => plan.SingleAsync(Rows);
    public Task<int> CountAsync() => plan.CountAsync(Rows);
    public Task<bool> AnyAsync() => plan.AnyAsync(Rows);
}

internal static class Joins
{
    /// <summary>The plan joined with one more table; the user's ON lambda takes all tables so far plus the new one.</summary>
    public static QueryPlan Join<TOuter, TInner, TResult>(QueryPlan prev, LambdaExpression userOn, bool left,
        Expression<Func<TOuter, TInner, TResult>> result) 
    {
        var p = prev.Clone();
        var o = Expression.Parameter(typeof(TOuter), "o");
        var i = Expression.Parameter(typeof(TInner), "i");
        var map = new Dictionary<ParameterExpression, Expression>();
        for (var k = 0; k < userOn.Parameters.Count - 1; k++)
            map[userOn.Parameters[k]] = p.Tables == 1 ? o : Expression.Property(o, "P" + (k + 1));
        map[userOn.Parameters[^1]] = i;
        var on = Expression.Lambda<Func<TOuter, TInner, bool>>(new Rewriter(map).Visit(userOn.Body), o, i);
        return new QueryPlan(p.Scope, typeof(TResult), p.Tables + 1, dc =>
        {
            var outer = (IQueryable<TOuter>)p.Build(dc);
            var inner = (IQueryable<TInner>)QueryPlan.Table(dc, typeof(TInner));
            return left ? outer.LeftJoin(inner, on, result) : outer.InnerJoin(inner, on, result);
        });
    }
}

internal sealed class J2<T1, T2> : IJoinRow
{
    public T1 P1 { get; set; } = default!;
    public T2 P2 { get; set; } = default!;
}

public interface ISugarQueryable<T1, T2>
{
    ISugarQueryable<T1, T2> Where(Expression<Func<T1, bool>> expression);
    ISugarQueryable<T1, T2> Where(Expression<Func<T1, T2, bool>> expression);
    ISugarQueryable<T1, T2> OrderBy(Expression<Func<T1, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T1, T2> OrderByDescending(Expression<Func<T1, object>> expression);
    ISugarQueryable<T1, T2> OrderBy(Expression<Func<T1, T2, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T1, T2> OrderByDescending(Expression<Func<T1, T2, object>> expression);
    ISugarQueryable<T1, T2> GroupBy(Expression<Func<T1, T2, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T1, T2, TResult>> expression);
    ISugarQueryable<T1, T2, T3> InnerJoin<T3>(Expression<Func<T1, T2, T3, bool>> joinExpression);
    ISugarQueryable<T1, T2, T3> LeftJoin<T3>(Expression<Func<T1, T2, T3, bool>> joinExpression);
    Task<List<T1>> ToListAsync();
    Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize);
    Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize, RefAsync<int> totalNumber);
    Task<T1> FirstAsync();
}

/// <summary>A query over 2 joined tables; run without Select it returns the rows of the first table.</summary>
internal sealed class SugarQueryable<T1, T2>(QueryPlan plan) : ISugarQueryable<T1, T2>
{
    internal readonly QueryPlan plan = plan;
    private IQueryable<T1> Rows(DataConnection dc) => ((IQueryable<J2<T1, T2>>)plan.Build(dc)).Select(j => j.P1);
    public ISugarQueryable<T1, T2> Where(Expression<Func<T1, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2> Where(Expression<Func<T1, T2, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2> OrderBy(Expression<Func<T1, object>> expression, OrderByType type = OrderByType.Asc) { plan.OrderBy(expression, type == OrderByType.Desc); return this; }
    public ISugarQueryable<T1, T2> OrderByDescending(Expression<Func<T1, object>> expression) { plan.OrderBy(expression, true); return this; }
    public ISugarQueryable<T1, T2> OrderBy(Expression<Func<T1, T2, object>> expression, OrderByType type = OrderByType.Asc) { plan.OrderBy(expression, type == OrderByType.Desc); return this; }
    public ISugarQueryable<T1, T2> OrderByDescending(Expression<Func<T1, T2, object>> expression) { plan.OrderBy(expression, true); return this; }
    public ISugarQueryable<T1, T2> GroupBy(Expression<Func<T1, T2, object>> expression) { var c = new SugarQueryable<T1, T2>(plan.Clone()); c.plan.GroupBy(expression); return c; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T1, T2, TResult>> expression)
    {
        var p = plan.Clone();
        return new SugarQueryable<TResult>(new QueryPlan(p.Scope, typeof(TResult), 1, dc => p.BuildSelect(dc, expression)));
    }
    public ISugarQueryable<T1, T2, T3> InnerJoin<T3>(Expression<Func<T1, T2, T3, bool>> joinExpression) =>
        new SugarQueryable<T1, T2, T3>(Joins.Join<J2<T1, T2>, T3, J3<T1, T2, T3>>(plan, joinExpression, false, (o, i) => new J3<T1, T2, T3> { P1 = o.P1, P2 = o.P2, P3 = i }));
    public ISugarQueryable<T1, T2, T3> LeftJoin<T3>(Expression<Func<T1, T2, T3, bool>> joinExpression) =>
        new SugarQueryable<T1, T2, T3>(Joins.Join<J2<T1, T2>, T3, J3<T1, T2, T3>>(plan, joinExpression, true, (o, i) => new J3<T1, T2, T3> { P1 = o.P1, P2 = o.P2, P3 = i }));
    public Task<List<T1>> ToListAsync() => plan.ToListAsync(Rows);
    public Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize) => plan.ToPageListAsync(Rows, pageNumber, pageSize, null);
    public Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize, RefAsync<int> totalNumber) => plan.ToPageListAsync(Rows, pageNumber, pageSize, totalNumber);
    public Task<T1> FirstAsync() => plan.FirstAsync(Rows);
}

internal sealed class J3<T1, T2, T3> : IJoinRow
{
    public T1 P1 { get; set; } = default!;
    public T2 P2 { get; set; } = default!;
    public T3 P3 { get; set; } = default!;
}

public interface ISugarQueryable<T1, T2, T3>
{
    ISugarQueryable<T1, T2, T3> Where(Expression<Func<T1, bool>> expression);
    ISugarQueryable<T1, T2, T3> Where(Expression<Func<T1, T2, bool>> expression);
    ISugarQueryable<T1, T2, T3> Where(Expression<Func<T1, T2, T3, bool>> expression);
    ISugarQueryable<T1, T2, T3> OrderBy(Expression<Func<T1, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T1, T2, T3> OrderByDescending(Expression<Func<T1, object>> expression);
    ISugarQueryable<T1, T2, T3> OrderBy(Expression<Func<T1, T2, T3, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T1, T2, T3> OrderByDescending(Expression<Func<T1, T2, T3, object>> expression);
    ISugarQueryable<T1, T2, T3> GroupBy(Expression<Func<T1, T2, T3, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T1, T2, T3, TResult>> expression);
    ISugarQueryable<T1, T2, T3, T4> InnerJoin<T4>(Expression<Func<T1, T2, T3, T4, bool>> joinExpression);
    ISugarQueryable<T1, T2, T3, T4> LeftJoin<T4>(Expression<Func<T1, T2, T3, T4, bool>> joinExpression);
    Task<List<T1>> ToListAsync();
    Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize);
    Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize, RefAsync<int> totalNumber);
    Task<T1> FirstAsync();
}

/// <summary>A query over 3 joined tables; run without Select it returns the rows of the first table.</summary>
internal sealed class SugarQueryable<T1, T2, T3>(QueryPlan plan) : ISugarQueryable<T1, T2, T3>
{
    internal readonly QueryPlan plan = plan;
    private IQueryable<T1> Rows(DataConnection dc) => ((IQueryable<J3<T1, T2, T3>>)plan.Build(dc)).Select(j => j.P1);
    public ISugarQueryable<T1, T2, T3> Where(Expression<Func<T1, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2, T3> Where(Expression<Func<T1, T2, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2, T3> Where(Expression<Func<T1, T2, T3, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2, T3> OrderBy(Expression<Func<T1, object>> expression, OrderByType type = OrderByType.Asc) { plan.OrderBy(expression, type == OrderByType.Desc); return this; }
    public ISugarQueryable<T1, T2, T3> OrderByDescending(Expression<Func<T1, object>> expression) { plan.OrderBy(expression, true); return this; }
    public ISugarQueryable<T1, T2, T3> OrderBy(Expression<Func<T1, T2, T3, object>> expression, OrderByType type = OrderByType.Asc) { plan.OrderBy(expression, type == OrderByType.Desc); return this; }
    public ISugarQueryable<T1, T2, T3> OrderByDescending(Expression<Func<T1, T2, T3, object>> expression) { plan.OrderBy(expression, true); return this; }
    public ISugarQueryable<T1, T2, T3> GroupBy(Expression<Func<T1, T2, T3, object>> expression) { var c = new SugarQueryable<T1, T2, T3>(plan.Clone()); c.plan.GroupBy(expression); return c; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T1, T2, T3, TResult>> expression)
    {
        var p = plan.Clone();
        return new SugarQueryable<TResult>(new QueryPlan(p.Scope, typeof(TResult), 1, dc => p.BuildSelect(dc, expression)));
    }
    public ISugarQueryable<T1, T2, T3, T4> InnerJoin<T4>(Expression<Func<T1, T2, T3, T4, bool>> joinExpression) =>
        new SugarQueryable<T1, T2, T3, T4>(Joins.Join<J3<T1, T2, T3>, T4, J4<T1, T2, T3, T4>>(plan, joinExpression, false, (o, i) => new J4<T1, T2, T3, T4> { P1 = o.P1, P2 = o.P2, P3 = o.P3, P4 = i }));
    public ISugarQueryable<T1, T2, T3, T4> LeftJoin<T4>(Expression<Func<T1, T2, T3, T4, bool>> joinExpression) =>
        new SugarQueryable<T1, T2, T3, T4>(Joins.Join<J3<T1, T2, T3>, T4, J4<T1, T2, T3, T4>>(plan, joinExpression, true, (o, i) => new J4<T1, T2, T3, T4> { P1 = o.P1, P2 = o.P2, P3 = o.P3, P4 = i }));
    public Task<List<T1>> ToListAsync() => plan.ToListAsync(Rows);
    public Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize) => plan.ToPageListAsync(Rows, pageNumber, pageSize, null);
    public Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize, RefAsync<int> totalNumber) => plan.ToPageListAsync(Rows, pageNumber, pageSize, totalNumber);
    public Task<T1> FirstAsync() => plan.FirstAsync(Rows);
}

internal sealed class J4<T1, T2, T3, T4> : IJoinRow
{
    public T1 P1 { get; set; } = default!;
    public T2 P2 { get; set; } = default!;
    public T3 P3 { get; set; } = default!;
    public T4 P4 { get; set; } = default!;
}

public interface ISugarQueryable<T1, T2, T3, T4>
{
    ISugarQueryable<T1, T2, T3, T4> Where(Expression<Func<T1, bool>> expression);
    ISugarQueryable<T1, T2, T3, T4> Where(Expression<Func<T1, T2, bool>> expression);
    ISugarQueryable<T1, T2, T3, T4> Where(Expression<Func<T1, T2, T3, bool>> expression);
    ISugarQueryable<T1, T2, T3, T4> Where(Expression<Func<T1, T2, T3, T4, bool>> expression);
    ISugarQueryable<T1, T2, T3, T4> OrderBy(Expression<Func<T1, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T1, T2, T3, T4> OrderByDescending(Expression<Func<T1, object>> expression);
    ISugarQueryable<T1, T2, T3, T4> OrderBy(Expression<Func<T1, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T1, T2, T3, T4> OrderByDescending(Expression<Func<T1, T2, T3, T4, object>> expression);
    ISugarQueryable<T1, T2, T3, T4> GroupBy(Expression<Func<T1, T2, T3, T4, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T1, T2, T3, T4, TResult>> expression);
    ISugarQueryable<T1, T2, T3, T4, T5> InnerJoin<T5>(Expression<Func<T1, T2, T3, T4, T5, bool>> joinExpression);
    ISugarQueryable<T1, T2, T3, T4, T5> LeftJoin<T5>(Expression<Func<T1, T2, T3, T4, T5, bool>> joinExpression);
    Task<List<T1>> ToListAsync();
    Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize);
    Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize, RefAsync<int> totalNumber);
    Task<T1> FirstAsync();
}

/// <summary>A query over 4 joined tables; run without Select it returns the rows of the first table.</summary>
internal sealed class SugarQueryable<T1, T2, T3, T4>(QueryPlan plan) : ISugarQueryable<T1, T2, T3, T4>
{
    internal readonly QueryPlan plan = plan;
    private IQueryable<T1> Rows(DataConnection dc) => ((IQueryable<J4<T1, T2, T3, T4>>)plan.Build(dc)).Select(j => j.P1);
    public ISugarQueryable<T1, T2, T3, T4> Where(Expression<Func<T1, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2, T3, T4> Where(Expression<Func<T1, T2, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2, T3, T4> Where(Expression<Func<T1, T2, T3, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2, T3, T4> Where(Expression<Func<T1, T2, T3, T4, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2, T3, T4> OrderBy(Expression<Func<T1, object>> expression, OrderByType type = OrderByType.Asc) { plan.OrderBy(expression, type == OrderByType.Desc); return this; }
    public ISugarQueryable<T1, T2, T3, T4> OrderByDescending(Expression<Func<T1, object>> expression) { plan.OrderBy(expression, true); return this; }
    public ISugarQueryable<T1, T2, T3, T4> OrderBy(Expression<Func<T1, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc) { plan.OrderBy(expression, type == OrderByType.Desc); return this; }
    public ISugarQueryable<T1, T2, T3, T4> OrderByDescending(Expression<Func<T1, T2, T3, T4, object>> expression) { plan.OrderBy(expression, true); return this; }
    public ISugarQueryable<T1, T2, T3, T4> GroupBy(Expression<Func<T1, T2, T3, T4, object>> expression) { var c = new SugarQueryable<T1, T2, T3, T4>(plan.Clone()); c.plan.GroupBy(expression); return c; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T1, T2, T3, T4, TResult>> expression)
    {
        var p = plan.Clone();
        return new SugarQueryable<TResult>(new QueryPlan(p.Scope, typeof(TResult), 1, dc => p.BuildSelect(dc, expression)));
    }
    public ISugarQueryable<T1, T2, T3, T4, T5> InnerJoin<T5>(Expression<Func<T1, T2, T3, T4, T5, bool>> joinExpression) =>
        new SugarQueryable<T1, T2, T3, T4, T5>(Joins.Join<J4<T1, T2, T3, T4>, T5, J5<T1, T2, T3, T4, T5>>(plan, joinExpression, false, (o, i) => new J5<T1, T2, T3, T4, T5> { P1 = o.P1, P2 = o.P2, P3 = o.P3, P4 = o.P4, P5 = i }));
    public ISugarQueryable<T1, T2, T3, T4, T5> LeftJoin<T5>(Expression<Func<T1, T2, T3, T4, T5, bool>> joinExpression) =>
        new SugarQueryable<T1, T2, T3, T4, T5>(Joins.Join<J4<T1, T2, T3, T4>, T5, J5<T1, T2, T3, T4, T5>>(plan, joinExpression, true, (o, i) => new J5<T1, T2, T3, T4, T5> { P1 = o.P1, P2 = o.P2, P3 = o.P3, P4 = o.P4, P5 = i }));
    public Task<List<T1>> ToListAsync() => plan.ToListAsync(Rows);
    public Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize) => plan.ToPageListAsync(Rows, pageNumber, pageSize, null);
    public Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize, RefAsync<int> totalNumber) => plan.ToPageListAsync(Rows, pageNumber, pageSize, totalNumber);
    public Task<T1> FirstAsync() => plan.FirstAsync(Rows);
}

internal sealed class J5<T1, T2, T3, T4, T5> : IJoinRow
{
    public T1 P1 { get; set; } = default!;
    public T2 P2 { get; set; } = default!;
    public T3 P3 { get; set; } = default!;
    public T4 P4 { get; set; } = default!;
    public T5 P5 { get; set; } = default!;
}

public interface ISugarQueryable<T1, T2, T3, T4, T5>
{
    ISugarQueryable<T1, T2, T3, T4, T5> Where(Expression<Func<T1, bool>> expression);
    ISugarQueryable<T1, T2, T3, T4, T5> Where(Expression<Func<T1, T2, bool>> expression);
    ISugarQueryable<T1, T2, T3, T4, T5> Where(Expression<Func<T1, T2, T3, bool>> expression);
    ISugarQueryable<T1, T2, T3, T4, T5> Where(Expression<Func<T1, T2, T3, T4, bool>> expression);
    ISugarQueryable<T1, T2, T3, T4, T5> Where(Expression<Func<T1, T2, T3, T4, T5, bool>> expression);
    ISugarQueryable<T1, T2, T3, T4, T5> OrderBy(Expression<Func<T1, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T1, T2, T3, T4, T5> OrderByDescending(Expression<Func<T1, object>> expression);
    ISugarQueryable<T1, T2, T3, T4, T5> OrderBy(Expression<Func<T1, T2, T3, T4, T5, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T1, T2, T3, T4, T5> OrderByDescending(Expression<Func<T1, T2, T3, T4, T5, object>> expression);
    ISugarQueryable<T1, T2, T3, T4, T5> GroupBy(Expression<Func<T1, T2, T3, T4, T5, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T1, T2, T3, T4, T5, TResult>> expression);
    ISugarQueryable<T1, T2, T3, T4, T5, T6> InnerJoin<T6>(Expression<Func<T1, T2, T3, T4, T5, T6, bool>> joinExpression);
    ISugarQueryable<T1, T2, T3, T4, T5, T6> LeftJoin<T6>(Expression<Func<T1, T2, T3, T4, T5, T6, bool>> joinExpression);
    Task<List<T1>> ToListAsync();
    Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize);
    Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize, RefAsync<int> totalNumber);
    Task<T1> FirstAsync();
}

/// <summary>A query over 5 joined tables; run without Select it returns the rows of the first table.</summary>
internal sealed class SugarQueryable<T1, T2, T3, T4, T5>(QueryPlan plan) : ISugarQueryable<T1, T2, T3, T4, T5>
{
    internal readonly QueryPlan plan = plan;
    private IQueryable<T1> Rows(DataConnection dc) => ((IQueryable<J5<T1, T2, T3, T4, T5>>)plan.Build(dc)).Select(j => j.P1);
    public ISugarQueryable<T1, T2, T3, T4, T5> Where(Expression<Func<T1, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5> Where(Expression<Func<T1, T2, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5> Where(Expression<Func<T1, T2, T3, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5> Where(Expression<Func<T1, T2, T3, T4, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5> Where(Expression<Func<T1, T2, T3, T4, T5, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5> OrderBy(Expression<Func<T1, object>> expression, OrderByType type = OrderByType.Asc) { plan.OrderBy(expression, type == OrderByType.Desc); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5> OrderByDescending(Expression<Func<T1, object>> expression) { plan.OrderBy(expression, true); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5> OrderBy(Expression<Func<T1, T2, T3, T4, T5, object>> expression, OrderByType type = OrderByType.Asc) { plan.OrderBy(expression, type == OrderByType.Desc); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5> OrderByDescending(Expression<Func<T1, T2, T3, T4, T5, object>> expression) { plan.OrderBy(expression, true); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5> GroupBy(Expression<Func<T1, T2, T3, T4, T5, object>> expression) { var c = new SugarQueryable<T1, T2, T3, T4, T5>(plan.Clone()); c.plan.GroupBy(expression); return c; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T1, T2, T3, T4, T5, TResult>> expression)
    {
        var p = plan.Clone();
        return new SugarQueryable<TResult>(new QueryPlan(p.Scope, typeof(TResult), 1, dc => p.BuildSelect(dc, expression)));
    }
    public ISugarQueryable<T1, T2, T3, T4, T5, T6> InnerJoin<T6>(Expression<Func<T1, T2, T3, T4, T5, T6, bool>> joinExpression) =>
        new SugarQueryable<T1, T2, T3, T4, T5, T6>(Joins.Join<J5<T1, T2, T3, T4, T5>, T6, J6<T1, T2, T3, T4, T5, T6>>(plan, joinExpression, false, (o, i) => new J6<T1, T2, T3, T4, T5, T6> { P1 = o.P1, P2 = o.P2, P3 = o.P3, P4 = o.P4, P5 = o.P5, P6 = i }));
    public ISugarQueryable<T1, T2, T3, T4, T5, T6> LeftJoin<T6>(Expression<Func<T1, T2, T3, T4, T5, T6, bool>> joinExpression) =>
        new SugarQueryable<T1, T2, T3, T4, T5, T6>(Joins.Join<J5<T1, T2, T3, T4, T5>, T6, J6<T1, T2, T3, T4, T5, T6>>(plan, joinExpression, true, (o, i) => new J6<T1, T2, T3, T4, T5, T6> { P1 = o.P1, P2 = o.P2, P3 = o.P3, P4 = o.P4, P5 = o.P5, P6 = i }));
    public Task<List<T1>> ToListAsync() => plan.ToListAsync(Rows);
    public Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize) => plan.ToPageListAsync(Rows, pageNumber, pageSize, null);
    public Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize, RefAsync<int> totalNumber) => plan.ToPageListAsync(Rows, pageNumber, pageSize, totalNumber);
    public Task<T1> FirstAsync() => plan.FirstAsync(Rows);
}

internal sealed class J6<T1, T2, T3, T4, T5, T6> : IJoinRow
{
    public T1 P1 { get; set; } = default!;
    public T2 P2 { get; set; } = default!;
    public T3 P3 { get; set; } = default!;
    public T4 P4 { get; set; } = default!;
    public T5 P5 { get; set; } = default!;
    public T6 P6 { get; set; } = default!;
}

public interface ISugarQueryable<T1, T2, T3, T4, T5, T6>
{
    ISugarQueryable<T1, T2, T3, T4, T5, T6> Where(Expression<Func<T1, bool>> expression);
    ISugarQueryable<T1, T2, T3, T4, T5, T6> Where(Expression<Func<T1, T2, bool>> expression);
    ISugarQueryable<T1, T2, T3, T4, T5, T6> Where(Expression<Func<T1, T2, T3, bool>> expression);
    ISugarQueryable<T1, T2, T3, T4, T5, T6> Where(Expression<Func<T1, T2, T3, T4, bool>> expression);
    ISugarQueryable<T1, T2, T3, T4, T5, T6> Where(Expression<Func<T1, T2, T3, T4, T5, bool>> expression);
    ISugarQueryable<T1, T2, T3, T4, T5, T6> Where(Expression<Func<T1, T2, T3, T4, T5, T6, bool>> expression);
    ISugarQueryable<T1, T2, T3, T4, T5, T6> OrderBy(Expression<Func<T1, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T1, T2, T3, T4, T5, T6> OrderByDescending(Expression<Func<T1, object>> expression);
    ISugarQueryable<T1, T2, T3, T4, T5, T6> OrderBy(Expression<Func<T1, T2, T3, T4, T5, T6, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T1, T2, T3, T4, T5, T6> OrderByDescending(Expression<Func<T1, T2, T3, T4, T5, T6, object>> expression);
    ISugarQueryable<T1, T2, T3, T4, T5, T6> GroupBy(Expression<Func<T1, T2, T3, T4, T5, T6, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T1, T2, T3, T4, T5, T6, TResult>> expression);
    Task<List<T1>> ToListAsync();
    Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize);
    Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize, RefAsync<int> totalNumber);
    Task<T1> FirstAsync();
}

/// <summary>A query over 6 joined tables; run without Select it returns the rows of the first table.</summary>
internal sealed class SugarQueryable<T1, T2, T3, T4, T5, T6>(QueryPlan plan) : ISugarQueryable<T1, T2, T3, T4, T5, T6>
{
    internal readonly QueryPlan plan = plan;
    private IQueryable<T1> Rows(DataConnection dc) => ((IQueryable<J6<T1, T2, T3, T4, T5, T6>>)plan.Build(dc)).Select(j => j.P1);
    public ISugarQueryable<T1, T2, T3, T4, T5, T6> Where(Expression<Func<T1, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5, T6> Where(Expression<Func<T1, T2, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5, T6> Where(Expression<Func<T1, T2, T3, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5, T6> Where(Expression<Func<T1, T2, T3, T4, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5, T6> Where(Expression<Func<T1, T2, T3, T4, T5, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5, T6> Where(Expression<Func<T1, T2, T3, T4, T5, T6, bool>> expression) { plan.Where(expression); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5, T6> OrderBy(Expression<Func<T1, object>> expression, OrderByType type = OrderByType.Asc) { plan.OrderBy(expression, type == OrderByType.Desc); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5, T6> OrderByDescending(Expression<Func<T1, object>> expression) { plan.OrderBy(expression, true); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5, T6> OrderBy(Expression<Func<T1, T2, T3, T4, T5, T6, object>> expression, OrderByType type = OrderByType.Asc) { plan.OrderBy(expression, type == OrderByType.Desc); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5, T6> OrderByDescending(Expression<Func<T1, T2, T3, T4, T5, T6, object>> expression) { plan.OrderBy(expression, true); return this; }
    public ISugarQueryable<T1, T2, T3, T4, T5, T6> GroupBy(Expression<Func<T1, T2, T3, T4, T5, T6, object>> expression) { var c = new SugarQueryable<T1, T2, T3, T4, T5, T6>(plan.Clone()); c.plan.GroupBy(expression); return c; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T1, T2, T3, T4, T5, T6, TResult>> expression)
    {
        var p = plan.Clone();
        return new SugarQueryable<TResult>(new QueryPlan(p.Scope, typeof(TResult), 1, dc => p.BuildSelect(dc, expression)));
    }
    public Task<List<T1>> ToListAsync() => plan.ToListAsync(Rows);
    public Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize) => plan.ToPageListAsync(Rows, pageNumber, pageSize, null);
    public Task<List<T1>> ToPageListAsync(int pageNumber, int pageSize, RefAsync<int> totalNumber) => plan.ToPageListAsync(Rows, pageNumber, pageSize, totalNumber);
    public Task<T1> FirstAsync() => plan.FirstAsync(Rows);
}

internal interface IJoinRow
{
}
