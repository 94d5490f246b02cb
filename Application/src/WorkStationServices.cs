/*
 * Serves WorkStation records. SyncData returns one unfiltered page of stations, and GetOrAdd looks
 * up a station by address and type, creating it when none exists. Paging and the Success wrapper
 * come from BaseServices, which receives the same repository through its constructor.
 */
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.IRepository;
using Domain.Model;
using Domain.Model.Entities;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.UnifyResult;
using Microsoft.Extensions.DependencyInjection;

namespace Application
{
    public class WorkStationServices : BaseServices<WorkStation>, IWorkStationServices, IBaseServices<WorkStation>, ITransient, IPrivateDependency, IDynamicApiController
    {
        IWorkStationRepository rep;
        ICommonService app;

        public WorkStationServices(IWorkStationRepository rep, ICommonService app) : base(rep)
        {
            this.rep = rep;
            this.app = app;
        }

        public async Task<ResultDto<PageModel<WorkStation>>> SyncData(int pageIndex, int pageSize = 500)
        {
            // A null filter pages over all stations, and pageSize defaults to 500.
            var page = await QueryPage(null, pageIndex, pageSize);
            return Success(page);
        }

        /// <summary>
        /// 获取或者添加一个工作站
        /// -- 可能存在并发问题/只协议端添加工作站
        /// </summary>
        public async Task<WorkStation> GetOrAdd(string stationIp = null, WorkStationType stationType = WorkStationType.天车系统)
        {
            if (stationIp == null)
            {
                // When no address is given, the caller's remote address identifies the station.
                stationIp = app.GetRemoteIpAddress();
            }
            var item = await rep.GetWorkStation(stationIp, stationType);
            if (item != null) return item;
            item = new WorkStation()
            {
                StationIp = stationIp,
                StationType = stationType,
            };
            // The value returned by Add becomes the new Id, so the returned item carries it.
            item.Id = await rep.Add(item);
            return item;
        }
    }
}
