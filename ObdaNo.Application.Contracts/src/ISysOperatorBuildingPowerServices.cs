/*
 * Contract for the building-permission service. Besides the paged SyncData read, it checks an
 * operator's access to a building in two ways: from a whole SysOperatorBuildingPower record, or
 * from a building code plus an operator id that defaults to an empty string. Both checks return a
 * plain ResultDto, so the outcome travels in the result object rather than as a typed value.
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
    /// 楼宇权限设置表服务接口
    /// </summary>
    public interface ISysOperatorBuildingPowerServices : IBaseServices<SysOperatorBuildingPower>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// Path of the paged SyncData endpoint.
        /// </summary>
        public const string SyncDataUrl = "/Api/SysOperatorBuildingPower/SyncData";
        /// <summary>
        /// One path is declared for both CheckPower overloads, so the string alone does not say
        /// which overload a caller means.
        /// </summary>
        public const string CheckPowerUrl = "/Api/SysOperatorBuildingPower/CheckPower";

        /// <summary>
        /// 分页获取数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<ResultDto<PageModel<SysOperatorBuildingPower>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 检查权限
        /// </summary>
        /// <param name="sysOperatorBuildingPower"></param>
        /// <returns></returns>
        Task<ResultDto> CheckPower(SysOperatorBuildingPower sysOperatorBuildingPower);

        /// <summary>
        /// 检查权限
        /// </summary>
        /// <param name="buildingCode"></param>
        /// <param name="operatorId"></param>
        /// <returns></returns>
        Task<ResultDto> CheckPower(string buildingCode, string operatorId = "");
    }
}
