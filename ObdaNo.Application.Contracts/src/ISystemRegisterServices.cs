/*
 * Contract for the system registration service. GetUnRegister reads a SystemRegister using the
 * criteria in GetUnRegisterDto, and Create stores a record and returns an int result. UpdateX
 * writes changes back and reports only through a plain ResultDto.
 */
using ObdaNo.Application.Contracts.Dtos.SystemRegister;
using Furion.DynamicApiController;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 系统注册信息服务接口
    /// </summary>
    public interface ISystemRegisterServices : IBaseServices<SystemRegister>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// Path of the read endpoint that takes GetUnRegisterDto.
        /// </summary>
        public const string GetUnRegisterUrl = "/Api/SystemRegister/GetUnRegister";
        /// <summary>
        /// Path of the create endpoint.
        /// </summary>
        public const string CreateUrl = "/Api/SystemRegister/Create";
        /// <summary>
        /// Path of the update endpoint; it follows the method name UpdateX, not Update.
        /// </summary>
        public const string UpdateXUrl = "/Api/SystemRegister/UpdateX";

        /// <summary>
        /// 读取系统注册信息
        /// </summary>
        /// <param name="getUnRegisterDto"></param>
        /// <returns></returns>
        Task<ResultDto<SystemRegister>> GetUnRegister(GetUnRegisterDto getUnRegisterDto);

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="systemRegister"></param>
        /// <returns></returns>
        Task<ResultDto<int>> Create(SystemRegister systemRegister);

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="systemRegister"></param>
        /// <returns></returns>
        Task<ResultDto> UpdateX(SystemRegister systemRegister);
    }
}
