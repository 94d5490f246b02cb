/*
 * Contract for the permission-group service, registered as transient and exposed as a dynamic API.
 * Beyond the inherited base operations, it adds only a paged SyncData read of SysFunctionsGroup
 * rows.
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
    /// 权限组服务接口
    /// </summary>
    public interface ISysFunctionsGroupServices : IBaseServices<SysFunctionsGroup>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// Path of the SyncData endpoint, kept as a plain string that has to follow the method's
        /// name.
        /// </summary>
        public const string SyncDataUrl = "/Api/SysFunctionsGroup/SyncData";

        /// <summary>
        /// 分页获取数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<ResultDto<PageModel<SysFunctionsGroup>>> SyncData(int pageIndex, int pageSize);
    }
}
