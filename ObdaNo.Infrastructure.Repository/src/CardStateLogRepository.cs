namespace ObdaNo.Infrastructure.Repository;

/// <summary>
///     卡状态记录信息仓储实现类
/// </summary>
public class CardStateLogRepository(IUnitOfWorkManage unitOfWorkManage)
    : BaseRepository<CardStateLog>(unitOfWorkManage), ICardStateLogRepository
{
}
