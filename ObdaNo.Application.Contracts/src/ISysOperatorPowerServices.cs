/*
 * Contract for the operator function-permission service. Besides the paged SyncData read, it
 * checks whether an operator holds a function permission in two ways: from an OperatorPowerDto, or
 * from a function id plus an operator id that defaults to an empty string. Both overloads return
 * an untyped ResultDto carrying the outcome.
 */
using ObdaNo.Application.Contracts.Dtos.SysOperatorPower;
using Furion.DynamicApiController;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 操作员功用权限分配设置表服务接口
    /// </summary>
    public interface ISysOperatorPowerServices : IBaseServices<SysOperatorPower>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// Path of the paged SyncData endpoint.
        /// </summary>
        public const string SyncDataUrl = "/Api/SysOperatorPower/SyncData";
        /// <summary>
        /// A single path is shared by both CheckPower overloads, so the string alone does not tell
        /// callers which one they reach.
        /// </summary>
        public const string CheckPowerUrl = "/Api/SysOperatorPower/CheckPower";

        /// <summary>
        /// 分页获取数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<ResultDto<PageModel<SysOperatorPower>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 检查权限
        /// </summary>
        /// <param name="sysOperatorPower"></param>
        /// <returns></returns>
        Task<ResultDto> CheckPower(OperatorPowerDto sysOperatorPower);

        /// <summary>
        /// 检查权限
        /// </summary>
        /// <param name="funcId"></param>
        /// <param name="operatorId"></param>
        /// <returns></returns>
        Task<ResultDto> CheckPower(int funcId, string operatorId = "");
    }
}
