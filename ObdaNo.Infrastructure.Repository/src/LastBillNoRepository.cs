namespace ObdaNo.Infrastructure.Repository;

/// <summary>
///     最后账单串号
/// </summary>
public class LastBillNoRepository(IUnitOfWorkManage unitOfWorkManage)
    : BaseRepository<LastBillNo>(unitOfWorkManage), ILastBillNoRepository;
