using Domain.Model.Entities;

namespace Domain.IRepository;

/// <summary>
/// 工作站仓储接口
/// </summary>
public interface IWorkStationRepository : IBaseRepository<WorkStation>
{
    /// <summary>
    /// 按 IP 和类型查找工作站,没有时返回 null
    /// </summary>
    Task<WorkStation> GetWorkStation(string ip, WorkStationType type);
}
