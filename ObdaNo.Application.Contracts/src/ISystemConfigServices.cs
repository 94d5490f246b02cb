/*
 * Contract for the system configuration service, where SystemConfig is both the base-service
 * entity and the value read and written. It offers initialization, a read filtered by
 * GetConfigDto, an update that takes a full SystemConfig, and a synchronous refresh.
 */
using ObdaNo.Application.Contracts.Dtos.SysVarDefine;
using ObdaNo.Domain.Shared;
using Furion.DynamicApiController;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using Furion.DependencyInjection;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 系统配制服务接口
    /// </summary>
    public interface ISystemConfigServices : IBaseServices<SystemConfig>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// Path of the read endpoint, which takes the GetConfigDto filter.
        /// </summary>
        public const string GetSystemConfigUrl = "/Api/SystemConfig/GetSystemConfig";
        /// <summary>
        /// Path of the update endpoint, which takes a whole SystemConfig.
        /// </summary>
        public const string UpdateSystemConfigUrl = "/Api/SystemConfig/UpdateSystemConfig";

        /// <summary>
        /// 初始化系统配置
        /// </summary>
        /// <returns></returns>
        Task<ResultDto> InitSystemConfig();

        /// <summary>
        /// 获取系统配置
        /// </summary>
        /// <param name="getConfigDto"></param>
        /// <returns></returns>
        Task<ResultDto<SystemConfig>> GetSystemConfig(GetConfigDto getConfigDto);

        /// <summary>
        /// 更新系统配置
        /// </summary>
        /// <param name="updateSystemConfig"></param>
        /// <returns></returns>
        Task<ResultDto> UpdateSystemConfig(SystemConfig updateSystemConfig);

        /// <summary>
        /// The only member here that returns void instead of a Task, so callers get no awaitable
        /// result from it.
        /// </summary>
        void RefreshSystemConfig();
    }
}
