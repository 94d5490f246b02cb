using System.Linq.Expressions;
using Domain.Model;
using SqlSugar;

namespace Domain.IRepository;

/// <summary>
/// 基础仓储接口
/// </summary>
public interface IBaseRepository<TEntity> where TEntity : class, new()
{
    /// <summary>
    /// 当前数据库客户端
    /// </summary>
    ISqlSugarClient Db { get; }

    /// <summary>
    /// 按主键查询,不存在时返回 null
    /// </summary>
    Task<TEntity> QueryById(object objId);

    Task<List<TEntity>> QueryByIds(int[] lstIds);

    Task<List<TEntity>> Query();

    Task<List<TEntity>> Query(Expression<Func<TEntity, bool>> whereExpression);

    Task<List<TEntity>> Query(Expression<Func<TEntity, bool>> whereExpression,
        Expression<Func<TEntity, object>> orderByExpression, bool isAsc = true);

    Task<List<TEntity>> QuerySql(string sql, SugarParameter[] parameters = null);

    /// <summary>
    /// 分页查询
    /// </summary>
    Task<PageModel<TEntity>> QueryPage(Expression<Func<TEntity, bool>> whereExpression = null, int pageIndex = 1,
        int pageSize = 20, string orderByFields = null);

    /// <summary>
    /// 分页查询(无条件)
    /// </summary>
    Task<PageModel<TEntity>> QueryPage(int page, int pageSize, string orderResolveFileds);

    /// <summary>
    /// 返回该列最大值所在的记录
    /// </summary>
    Task<TEntity> QueryMax(Expression<Func<TEntity, object>> maxExpression,
        Expression<Func<TEntity, bool>> whereExpression = null);

    /// <summary>
    /// 第一条匹配记录,没有时返回 null
    /// </summary>
    Task<TEntity> Single(Expression<Func<TEntity, bool>> whereExpression);

    Task<bool> Any(Expression<Func<TEntity, bool>> whereExpression);

    Task<int> Count();

    /// <summary>
    /// 新增,返回自增主键
    /// </summary>
    Task<int> Add(TEntity entity);

    Task<int> Add(List<TEntity> entities);

    Task<bool> Update(TEntity entity);

    /// <summary>
    /// 只更新指定的列
    /// </summary>
    Task<bool> Update(TEntity entity, Expression<Func<TEntity, object>> updateColumns);

    Task<bool> Update(Expression<Func<TEntity, TEntity>> columns, Expression<Func<TEntity, bool>> whereExpression);

    Task<bool> Delete(TEntity entity);

    Task<bool> Delete(Expression<Func<TEntity, bool>> whereExpression);

    Task<bool> DeleteById(object id);

    /// <summary>
    /// 跟踪实体,之后的 Update 只写改动的列
    /// </summary>
    void Tracking(TEntity entity);
}
