namespace ObdaNo.Infrastructure.Repository
{
    /// <summary>
    ///     User持卡人
    /// </summary>
    public class CardUsersInfoRepository(IUnitOfWorkManage unitOfWorkManage)
        : BaseRepository<CardUsersInfo>(unitOfWorkManage), ICardUsersInfoRepository;
}
