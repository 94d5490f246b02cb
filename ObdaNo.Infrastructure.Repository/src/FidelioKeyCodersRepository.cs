namespace ObdaNo.Infrastructure.Repository;

/// <summary>
///     前台代码关联表
/// </summary>
public class FidelioKeyCodersRepository(IUnitOfWorkManage unitOfWorkManage)
    : BaseRepository<FidelioKeyCoders>(unitOfWorkManage), IFidelioKeyCodersRepository;
