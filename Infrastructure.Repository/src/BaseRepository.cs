using System.Linq.Expressions;
using Domain.IRepository;
using Domain.IRepository.UnitOfWorks;
using Domain.Model;
using Furion.DependencyInjection;
using SqlSugar;

namespace Infrastructure.Repository;

/// <summary>
/// 基础仓储。带 ITransient,派生的仓储按其接口注册,本类按开放泛型 IBaseRepository&lt;&gt; 注册。
/// </summary>
public class BaseRepository<TEntity> : IBaseRepository<TEntity>, ITransient where TEntity : class, new()
{
    private readonly IUnitOfWorkManage _unitOfWorkManage;

    public BaseRepository(IUnitOfWorkManage unitOfWorkManage)
    {
        _unitOfWorkManage = unitOfWorkManage;
    }

    public ISqlSugarClient Db => _unitOfWorkManage.GetDbClient();

    /// <summary>
    /// x => x.Id == id (the key is the property named Id, as Infrastructure.SqlSugar maps it)
    /// </summary>
    private static Expression<Func<TEntity, bool>> IdIs(object id)
    {
        var x = Expression.Parameter(typeof(TEntity), "x");
        var key = Expression.Property(x, "Id");
        var value = Convert.ChangeType(id, Nullable.GetUnderlyingType(key.Type) ?? key.Type);
        return Expression.Lambda<Func<TEntity, bool>>(Expression.Equal(key, Expression.Constant(value, key.Type)), x);
    }

    private ISugarQueryable<TEntity> Where(Expression<Func<TEntity, bool>> whereExpression)
    {
        var query = Db.Queryable<TEntity>();
        return whereExpression == null ? query : query.Where(whereExpression);
    }

    public async Task<TEntity> QueryById(object objId) => await Where(IdIs(objId)).FirstAsync();

    public async Task<List<TEntity>> QueryByIds(int[] lstIds)
    {
        var x = Expression.Parameter(typeof(TEntity), "x");
        var contains = Expression.Call(typeof(Enumerable), nameof(Enumerable.Contains), [typeof(int)],
            Expression.Constant(lstIds), Expression.Property(x, "Id"));
        return await Where(Expression.Lambda<Func<TEntity, bool>>(contains, x)).ToListAsync();
    }

    public async Task<List<TEntity>> Query() => await Db.Queryable<TEntity>().ToListAsync();

    public async Task<List<TEntity>> Query(Expression<Func<TEntity, bool>> whereExpression) =>
        await Where(whereExpression).ToListAsync();

    public async Task<List<TEntity>> Query(Expression<Func<TEntity, bool>> whereExpression,
        Expression<Func<TEntity, object>> orderByExpression, bool isAsc = true) =>
        await Where(whereExpression).OrderBy(orderByExpression, isAsc ? OrderByType.Asc : OrderByType.Desc).ToListAsync();

    public async Task<List<TEntity>> QuerySql(string sql, SugarParameter[] parameters = null) =>
        await Db.Ado.SqlQueryAsync<TEntity>(sql, parameters ?? []);

    public async Task<PageModel<TEntity>> QueryPage(Expression<Func<TEntity, bool>> whereExpression = null,
        int pageIndex = 1, int pageSize = 20, string orderByFields = null)
    {
        var query = Where(whereExpression);
        if (!string.IsNullOrEmpty(orderByFields))
            query = query.OrderBy(orderByFields);
        RefAsync<int> total = 0;
        var items = await query.ToPageListAsync(pageIndex, pageSize, total);
        return new PageModel<TEntity>(pageIndex, total.Value, pageSize, items);
    }

    public Task<PageModel<TEntity>> QueryPage(int page, int pageSize, string orderResolveFileds) =>
        QueryPage(null, page, pageSize, orderResolveFileds);

    public async Task<TEntity> QueryMax(Expression<Func<TEntity, object>> maxExpression,
        Expression<Func<TEntity, bool>> whereExpression = null) =>
        await Where(whereExpression).OrderBy(maxExpression, OrderByType.Desc).FirstAsync();

    public async Task<TEntity> Single(Expression<Func<TEntity, bool>> whereExpression) =>
        await Where(whereExpression).FirstAsync();

    public async Task<bool> Any(Expression<Func<TEntity, bool>> whereExpression) =>
        await Where(whereExpression).AnyAsync();

    public async Task<int> Count() => await Db.Queryable<TEntity>().CountAsync();

    public async Task<int> Add(TEntity entity) => await Db.Insertable(entity).ExecuteReturnIdentityAsync();

    public async Task<int> Add(List<TEntity> entities) => await Db.Insertable(entities).ExecuteCommandAsync();

    public async Task<bool> Update(TEntity entity) => await Db.Updateable(entity).ExecuteCommandAsync() > 0;

    public async Task<bool> Update(TEntity entity, Expression<Func<TEntity, object>> updateColumns)
    {
        // m => new { m.A, m.B } becomes m => new TEntity { A = <entity.A>, B = <entity.B> }, keyed by Id.
        var members = updateColumns.Body is NewExpression n ? n.Arguments : [updateColumns.Body];
        var bindings = members.Select(a => (MemberExpression)(a is UnaryExpression u ? u.Operand : a))
            .Select(m => Expression.Bind(m.Member,
                Expression.Constant(typeof(TEntity).GetProperty(m.Member.Name)!.GetValue(entity), m.Type)));
        var columns = Expression.Lambda<Func<TEntity, TEntity>>(
            Expression.MemberInit(Expression.New(typeof(TEntity)), bindings), updateColumns.Parameters);
        var id = typeof(TEntity).GetProperty("Id")!.GetValue(entity);
        return await Update(columns, IdIs(id));
    }

    public async Task<bool> Update(Expression<Func<TEntity, TEntity>> columns,
        Expression<Func<TEntity, bool>> whereExpression) =>
        await Db.Updateable<TEntity>().SetColumns(columns).Where(whereExpression).ExecuteCommandAsync() > 0;

    public async Task<bool> Delete(TEntity entity) =>
        await DeleteById(typeof(TEntity).GetProperty("Id")!.GetValue(entity));

    public async Task<bool> Delete(Expression<Func<TEntity, bool>> whereExpression) =>
        await Db.Deleteable<TEntity>().Where(whereExpression).ExecuteCommandAsync() > 0;

    public async Task<bool> DeleteById(object id) => await Delete(IdIs(id));

    public void Tracking(TEntity entity) => Db.Tracking(entity);
}
