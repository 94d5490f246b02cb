using Furion.DynamicApiController;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 用户制作权限分配设置表服务接口
    /// </summary>
    public interface ISysCardConsumePowerServices : IBaseServices<SysCardConsumePower>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// Only SyncData and CheckPower have route constants. GetPowers has none.
        /// </summary>
        public const string SyncDataUrl = "/Api/SysCardConsumePower/SyncData";
        /// <summary>
        /// CheckPower has two overloads, one taking the entity and one taking typeCode and
        /// operatorId. An empty operatorId is the default, so the service must decide which
        /// operator to check when none is passed. The constant names a single path for both
        /// overloads.
        /// </summary>
        public const string CheckPowerUrl = "/Api/SysCardConsumePower/CheckPower";

        /// <summary>
        ///  分页获取数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<ResultDto<PageModel<SysCardConsumePower>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 检查权限
        /// </summary>
        /// <param name="sysCardConsumePower"></param>
        /// <returns></returns>
        Task<ResultDto> CheckPower(SysCardConsumePower sysCardConsumePower);

        /// <summary>
        /// 检查权限
        /// </summary>
        /// <param name="typeCode"></param>
        /// <param name="operatorId"></param>
        /// <returns></returns>
        Task<ResultDto> CheckPower(int typeCode, string operatorId = "");

        /// <summary>
        /// -获取操作员权限列表
        /// </summary>
        /// <param name="operatorId"></param>
        /// <returns></returns>
        Task<ResultDto<List<SysCardConsumePower>>> GetPowers(string operatorId = "");
    }
}
