/*
 * Serves register records through the base service's repository. The lookup returns one unfinished
 * record for a given reader serial and register type. The create and update paths first fill in
 * any missing audit user and time, using the common services and the local clock. They then pass
 * the entity to the base Add or Update and wrap the outcome in a result object.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Application;
using Application.Contracts.Dtos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Application.Contracts.Dtos.SystemRegister;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using Furion.Localization;
using Furion.DynamicApiController;
using Furion.DependencyInjection;


namespace ObdaNo.Application
{
    public class SystemRegisterServices : BaseServices<SystemRegister>, ISystemRegisterServices, ITransient, IDynamicApiController
    {
        private ICommonServices _commonServices;

        public SystemRegisterServices(ISystemRegisterRepository sysVarDefineRepository, ICommonServices commonServices) : base(sysVarDefineRepository)
        {
            _commonServices = commonServices;
        }

        #region Query

        /// <summary>
        /// 获取未注册硬件
        /// </summary>
        /// <param name="getUnRegisterDto"></param>
        /// <returns></returns>
        public async Task<ResultDto<SystemRegister>> GetUnRegister(GetUnRegisterDto getUnRegisterDto)
        {
            // Only records with RegisterIsFinish false match, so a record drops out of this lookup
            // once it is marked finished.
            var unRegister = await Query(s => s.ReaderSn == getUnRegisterDto.ReaderSn && s.RegisterType == getUnRegisterDto.RegisterType && s.RegisterIsFinish == false, s => s.Id);
            // FirstOrDefault gives null when nothing matches, and that null is still returned as a
            // success.
            return Success(unRegister.FirstOrDefault());
        }

        #endregion

        #region Create

        /// <summary>
        /// 保存注册信息
        /// </summary>
        /// <param name="systemRegister"></param>
        /// <returns></returns>
        public async Task<ResultDto<int>> Create(SystemRegister systemRegister)
        {
            // The current user is filled in only when the caller left CreateUser null, so a
            // supplied value is kept.
            systemRegister.CreateUser ??= _commonServices.GetUserId();

            systemRegister.CreateTime = systemRegister.CreateTime ?? DateTime.Now;

            var _ret = await Add(systemRegister);
            // Any result of zero or below counts as a failed save, and the same number goes back
            // inside the failure result.
            if (_ret <= 0)
                return Fail($"{L.Text["保存注册信息失败"]}", _ret);
            return Success(_ret, $"{L.Text["保存注册信息成功"]}");
        }

        #endregion

        #region Update

        /// <summary>
        /// 设置已经完成
        /// </summary>
        /// <param name="systemRegister"></param>
        /// <returns></returns>
        public async Task<ResultDto> UpdateX(SystemRegister systemRegister)
        {
            systemRegister.UpdateUser ??= _commonServices.GetUserId();

            systemRegister.UpdateTime = systemRegister.UpdateTime ?? DateTime.Now;
            // A false result from the base Update becomes a failure with a fixed message, unlike
            // Create's localized texts.
            if (!await Update(systemRegister)) return Fail("Fail");
            return Success(null, "Success");
        }
        #endregion
    }
}
