namespace ObdaNo.Infrastructure.Repository;

/// <summary>
///     卡消费记录仓储实现类
/// </summary>
public class CardConsumeRecordsRepository(IUnitOfWorkManage unitOfWorkManage)
    : BaseRepository<CardConsumeRecords>(unitOfWorkManage), ICardConsumeRecordsRepository;
