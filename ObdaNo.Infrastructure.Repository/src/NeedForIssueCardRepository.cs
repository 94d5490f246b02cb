namespace ObdaNo.Infrastructure.Repository;

/// <summary>
///     发卡需求
/// </summary>
public class NeedForIssueCardRepository(IUnitOfWorkManage unitOfWorkManage)
    : BaseRepository<NeedForIssueCard>(unitOfWorkManage), INeedForIssueCardRepository;
