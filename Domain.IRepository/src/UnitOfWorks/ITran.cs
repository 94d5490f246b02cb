namespace Domain.IRepository.UnitOfWorks;

/// <summary>
/// 事务。未提交就释放时回滚。
/// </summary>
public interface ITran : IDisposable
{
    void CommitTran(bool useTran = true);

    void RollbackTran(bool useTran = true);
}
