using SqlSugar;

namespace Domain.IRepository.UnitOfWorks;

/// <summary>
/// 工作单元
/// </summary>
public interface IUnitOfWorkManage
{
    ISqlSugarClient GetDbClient();

    /// <summary>
    /// 开始事务。useTran 为 false 时表示已在调用方的事务中,不开新事务。
    /// 嵌套调用只在最外层真正提交或回滚。
    /// </summary>
    ITran BeginTran(bool useTran = true);
}
