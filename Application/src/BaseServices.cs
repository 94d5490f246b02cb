using System.Linq.Expressions;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.IRepository;
using Domain.IRepository.UnitOfWorks;
using Domain.Model;
using Furion;
using Microsoft.AspNetCore.Mvc;
using SqlSugar;

namespace Application;

/// <summary>
/// 基础服务:转发到仓储,并提供统一返回结果。公开成员均为 [NonAction],不生成接口路由
/// </summary>
public class BaseServices<T> : IBaseServices<T> where T : class, new()
{
    private IUnitOfWorkManage _unitOfWorkManage;

    public BaseServices(IBaseRepository<T> baseDal)
    {
        BaseDal = baseDal;
    }

    /// <summary>
    /// 未传仓储时从容器取 IBaseRepository&lt;T&gt;
    /// </summary>
    public BaseServices()
    {
        BaseDal = App.GetRequiredService<IBaseRepository<T>>();
    }

    protected IBaseRepository<T> BaseDal { get; }

    public ISqlSugarClient Db => BaseDal.Db;

    public IUnitOfWorkManage UnitOfWorkManage => _unitOfWorkManage ??= App.GetRequiredService<IUnitOfWorkManage>();

    [NonAction]
    public Task<T> QueryById(object objId) => BaseDal.QueryById(objId);

    [NonAction]
    public Task<List<T>> QueryByIds(int[] lstIds) => BaseDal.QueryByIds(lstIds);

    [NonAction]
    public Task<List<T>> Query() => BaseDal.Query();

    [NonAction]
    public Task<List<T>> Query(Expression<Func<T, bool>> whereExpression) => BaseDal.Query(whereExpression);

    [NonAction]
    public Task<List<T>> Query(Expression<Func<T, bool>> whereExpression, Expression<Func<T, object>> orderByExpression, bool isAsc = true)
        => BaseDal.Query(whereExpression, orderByExpression, isAsc);

    [NonAction]
    public Task<List<T>> QuerySql(string sql, SugarParameter[] parameters = null) => BaseDal.QuerySql(sql, parameters);

    [NonAction]
    public Task<PageModel<T>> QueryPage(Expression<Func<T, bool>> whereExpression = null, int pageIndex = 1, int pageSize = 20, string orderByFields = null)
        => BaseDal.QueryPage(whereExpression, pageIndex, pageSize, orderByFields);

    [NonAction]
    public Task<PageModel<T>> QueryPage(int page, int pageSize, string orderResolveFileds) => BaseDal.QueryPage(page, pageSize, orderResolveFileds);

    /// <summary>
    /// 返回该列最大值所在的记录
    /// </summary>
    [NonAction]
    public Task<T> QueryMax(Expression<Func<T, object>> maxExpression, Expression<Func<T, bool>> whereExpression = null)
        => BaseDal.QueryMax(maxExpression, whereExpression);

    [NonAction]
    public Task<T> Single(Expression<Func<T, bool>> whereExpression) => BaseDal.Single(whereExpression);

    [NonAction]
    public Task<bool> Any(Expression<Func<T, bool>> whereExpression) => BaseDal.Any(whereExpression);

    [NonAction]
    public Task<int> Count() => BaseDal.Count();

    [NonAction]
    public Task<int> Add(T entity) => BaseDal.Add(entity);

    [NonAction]
    public Task<int> Add(List<T> entities) => BaseDal.Add(entities);

    [NonAction]
    public Task<bool> Update(T entity) => BaseDal.Update(entity);

    [NonAction]
    public Task<bool> Update(T entity, Expression<Func<T, object>> updateColumns) => BaseDal.Update(entity, updateColumns);

    [NonAction]
    public Task<bool> Update(Expression<Func<T, T>> columns, Expression<Func<T, bool>> whereExpression) => BaseDal.Update(columns, whereExpression);

    [NonAction]
    public Task<bool> Delete(T entity) => BaseDal.Delete(entity);

    [NonAction]
    public Task<bool> Delete(Expression<Func<T, bool>> whereExpression) => BaseDal.Delete(whereExpression);

    [NonAction]
    public Task<bool> DeleteById(object id) => BaseDal.DeleteById(id);

    [NonAction]
    public void Tracking(T entity) => BaseDal.Tracking(entity);

    #region 统一返回结果

    [NonAction]
    public ResultDto Success() => Result<ResultDto, string>(true, null, null);

    [NonAction]
    public ResultDto Success(string? data, string? msg = null) => Result<ResultDto, string>(true, data, msg);

    [NonAction]
    public ResultDto<TData> Success<TData>(TData data, string? msg = null) => Result<ResultDto<TData>, TData>(true, data, msg);

    [NonAction]
    public ResultDto Fail(string? msg) => Result<ResultDto, string>(false, null, msg);

    [NonAction]
    public ResultDto<TData> Fail<TData>(string? msg = null, TData data = default) => Result<ResultDto<TData>, TData>(false, data, msg);

    private static TResult Result<TResult, TData>(bool succeeded, TData data, string? msg) where TResult : ResultDto<TData>, new()
        => new()
        {
            StatusCode = 200,
            Succeeded = succeeded,
            Data = data,
            Message = succeeded ? msg : null,
            Errors = succeeded ? null : msg,
            Timestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds()
        };

    #endregion
}
