namespace ObdaNo.Infrastructure.Repository;

/// <summary>
///     替换IC卡
/// </summary>
public class KeyCardReplaceNoRepository(IUnitOfWorkManage unitOfWorkManage)
    : BaseRepository<KeyCardReplaceNo>(unitOfWorkManage), IKeyCardReplaceNoRepository;
