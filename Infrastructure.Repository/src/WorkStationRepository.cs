using Domain.IRepository;
using Domain.IRepository.UnitOfWorks;
using Domain.Model.Entities;

namespace Infrastructure.Repository;

/// <summary>
/// 工作站仓储
/// </summary>
public class WorkStationRepository(IUnitOfWorkManage unitOfWorkManage)
    : BaseRepository<WorkStation>(unitOfWorkManage), IWorkStationRepository
{
    public async Task<WorkStation> GetWorkStation(string ip, WorkStationType type) =>
        await Db.Queryable<WorkStation>().Where(w => w.StationIp == ip && w.StationType == type).FirstAsync();
}
