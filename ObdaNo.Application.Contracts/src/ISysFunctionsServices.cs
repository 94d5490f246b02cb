/*
 * Contract for the function service, registered as transient and exposed as a dynamic API. Beyond
 * the inherited base operations, it adds only a paged SyncData read of SysFunctions rows.
 */
using Furion.DynamicApiController;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 功用接口
    /// </summary>
    public interface ISysFunctionsServices : IBaseServices<SysFunctions>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// Path of the SyncData endpoint, held as a plain string matching the method name.
        /// </summary>
        public const string SyncDataUrl = "/Api/SysFunctions/SyncData";

        /// <summary>
        /// 分页获取数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<ResultDto<PageModel<SysFunctions>>> SyncData(int pageIndex, int pageSize);
    }
}
