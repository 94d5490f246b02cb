namespace ObdaNo.Infrastructure.Repository;

/// <summary>
///     消费类型仓储实现类
/// </summary>
public class CardConsumeTypeRepository(IUnitOfWorkManage unitOfWorkManage)
    : BaseRepository<CardConsumeType>(unitOfWorkManage), ICardConsumeTypeRepository
{
}
