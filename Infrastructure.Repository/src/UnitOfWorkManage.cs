using Domain.IRepository.UnitOfWorks;
using Furion.DependencyInjection;
using SqlSugar;

namespace Infrastructure.Repository;

/// <summary>
/// 工作单元。嵌套的 BeginTran(true) 计数,只有最外层提交或回滚数据库事务;
/// 内层回滚后最外层的提交也回滚。计数跟随当前异步流程,与数据库连接一样。
/// </summary>
public class UnitOfWorkManage : IUnitOfWorkManage, ITransient
{
    private sealed class Depth
    {
        public int Count;
        public bool RollbackOnly;
    }

    private static readonly AsyncLocal<Depth> _depth = new();

    private readonly ISqlSugarClient _sqlSugarClient;

    public UnitOfWorkManage(ISqlSugarClient sqlSugarClient)
    {
        _sqlSugarClient = sqlSugarClient;
    }

    public ISqlSugarClient GetDbClient() => _sqlSugarClient;

    public ITran BeginTran(bool useTran = true)
    {
        if (!useTran)
            return new Tran(null);
        var depth = _depth.Value ??= new Depth();
        if (depth.Count == 0)
        {
            depth.RollbackOnly = false;
            _sqlSugarClient.Ado.BeginTran();
        }
        depth.Count++;
        return new Tran(this, depth);
    }

    private void End(Depth depth, bool commit)
    {
        if (!commit)
            depth.RollbackOnly = true;
        if (--depth.Count > 0)
            return;
        if (depth.RollbackOnly)
            _sqlSugarClient.Ado.RollbackTran();
        else
            _sqlSugarClient.Ado.CommitTran();
    }

    private sealed class Tran(UnitOfWorkManage manage, Depth depth = null) : ITran
    {
        private bool _done = manage == null;

        public void CommitTran(bool useTran = true) => Finish(useTran, true);

        public void RollbackTran(bool useTran = true) => Finish(useTran, false);

        public void Dispose() => Finish(true, false);

        private void Finish(bool useTran, bool commit)
        {
            if (!useTran || _done)
                return;
            _done = true;
            manage.End(depth, commit);
        }
    }
}
