namespace ObdaNo.Infrastructure.Repository;

/// <summary>
/// 国际系统集成配置库和前台系统配置库
/// </summary>
public class FidelioClientsRepository(IUnitOfWorkManage unitOfWorkManage)
    : BaseRepository<FidelioClients>(unitOfWorkManage), IFidelioClientsRepository;
