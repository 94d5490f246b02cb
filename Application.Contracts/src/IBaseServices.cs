using System.Linq.Expressions;
using Furion.DependencyInjection;
using Furion.DynamicApiController;

namespace Application.Contracts;

/// <summary>
/// 基础服务接口。带 ITransient 与 IDynamicApiController,只实现本接口的服务也注册到容器并提供接口路由
/// </summary>
public interface IBaseServices<T> : ITransient, IDynamicApiController where T : class, new()
{
    Task<T> QueryById(object objId);

    Task<List<T>> Query();

    Task<List<T>> Query(Expression<Func<T, bool>> whereExpression);

    Task<List<T>> Query(Expression<Func<T, bool>> whereExpression, Expression<Func<T, object>> orderByExpression, bool isAsc = true);

    /// <summary>
    /// 第一条匹配记录,没有时返回 null
    /// </summary>
    Task<T> Single(Expression<Func<T, bool>> whereExpression);

    Task<int> Count();

    /// <summary>
    /// 新增,返回自增主键
    /// </summary>
    Task<int> Add(T entity);

    Task<int> Add(List<T> entities);

    Task<bool> Update(T entity);

    Task<bool> Update(Expression<Func<T, T>> columns, Expression<Func<T, bool>> whereExpression);

    Task<bool> Delete(T entity);

    Task<bool> Delete(Expression<Func<T, bool>> whereExpression);

    /// <summary>
    /// 跟踪实体,之后的 Update 只写改动的列
    /// </summary>
    void Tracking(T entity);
}
