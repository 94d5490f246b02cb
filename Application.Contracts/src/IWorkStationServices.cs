using Application.Contracts.Dtos;
using Domain.Model;
using Domain.Model.Entities;

namespace Application.Contracts;

/// <summary>
/// 工作站服务
/// </summary>
public interface IWorkStationServices : IBaseServices<WorkStation>
{
    Task<ResultDto<PageModel<WorkStation>>> SyncData(int pageIndex, int pageSize = 500);

    /// <summary>
    /// 获取或者添加一个工作站
    /// </summary>
    Task<WorkStation> GetOrAdd(string stationIp, WorkStationType stationType);
}
