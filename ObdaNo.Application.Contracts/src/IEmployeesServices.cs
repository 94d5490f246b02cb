using System.Collections.Generic;
using System.Threading.Tasks;
using Application.Contracts;
using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts.Dtos.Employees;
using Domain.Model;
using ObdaNo.Domain.Model.Dtos.Employees;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;
using Furion.DynamicApiController;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 员工表服务
    /// </summary>
    public interface IEmployeesServices : IBaseServices<Employees>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// 同步数据的url
        /// </summary>
        public const string SyncDataUrl = "/Api/Employees/SyncData";

        /// <summary>
        /// 登录系统的url
        /// </summary>
        public const string LoginUrl = "/Api/Employees/Login";

        /// <summary>
        /// 解锁系统的url
        /// </summary>
        public const string UnLockScreenUrl = "/Api/Employees/UnLockScreen";

        /// <summary>
        /// 修改密码的url
        /// </summary>
        public const string ChangePasswordUrl = "/Api/Employees/ChangePassword";

        /// <summary>
        /// 获取员工密码的url
        /// </summary>
        public const string GetPasswordUrl = "/Api/Employees/GetPassword";

        /// <summary>
        /// 获取管理员密码的url
        /// </summary>
        public const string GetAdminPasswordUrl = "/Api/Employees/GetAdminPassword";


        /// <summary>
        /// 获取权限数据的Url
        /// </summary>
        public const string GetAccessUrl = "/Api/Employees/GetAccess";

        /// <summary>
        /// 修改权限数据的Url
        /// </summary>
        public const string UpdateAccessUrl = "/Api/Employees/UpdateAccess";


        /// <summary>
        /// 读取所有数据的Url
        /// </summary>
        public const string ReadAllUrl = "/Api/Employees/ReadAll";

        /// <summary>
        /// 读取一条数据的Url
        /// </summary>
        public const string ReadUrl = "/Api/Employees/Read";

        /// <summary>
        /// 创建数据的Url
        /// </summary>
        public const string CreateUrl = "/Api/Employees/Create";

        /// <summary>
        /// 修改数据的Url
        /// </summary>
        public const string UpdateUrl = "/Api/Employees/UpdateX";


        /// <summary>
        /// 删除数据的Url
        /// </summary>
        public const string DeleteUrl = "/Api/Employees/Delete";

        /// <summary>
        /// 在线人数
        /// </summary>
        public const string OnlineCountUrl = "/Api/Employees/OnlineCount";


        /// <summary>
        ///     同步状态表
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<PageModel<Employees>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 登录系统
        /// </summary>
        /// <param name="loginDto"></param>
        /// <returns></returns>
        Task<ResultDto<EmployeesDto>> Login(LoginDto loginDto);


        /// <summary>
        /// 解锁系统
        /// </summary>
        /// <param name="loginDto"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> UnLockScreen(LoginDto loginDto);

        /// <summary>
        /// 修改用户密码
        /// </summary>
        /// <param name="changePasswordDto"></param>
        /// <returns></returns>
        Task<ResultDto> ChangePassword(ChangePasswordDto changePasswordDto);


        /// <summary>
        /// 获取用户密码
        /// </summary>
        /// <param name="changePasswordDto"></param>
        /// <returns></returns>
        Task<ResultDto> GetPassword(ChangePasswordDto changePasswordDto);


        /// <summary>
        /// 获取管理员密码
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<string>> GetAdminPassword();


        /// <summary>
        /// 获取用户权限
        /// </summary>
        /// <param name="employeesAccessDto"></param>
        /// <returns></returns>
        Task<ResultDto<EmployeesAccessDto>> GetAccess(EmployeesAccessDto employeesAccessDto);

        /// <summary>
        /// 修改用户权限
        /// </summary>
        /// <param name="employeesAccessDto"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> UpdateAccess(EmployeesAccessDto employeesAccessDto);

        /// <summary>
        /// 读取所有数据
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<List<Employees>>> ReadAll(int? includeAdmin = null);

        /// <summary>
        /// 读一条员工的数据
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<Employees>> Read(int id);


        /// <summary>
        /// 创建员工
        /// </summary>
        /// <param name="createEmployeesDto"></param>
        /// <returns></returns>
        Task<ResultDto<int>> Create(CreateEmployeesDto createEmployeesDto);

        /// <summary>
        /// 修改员工
        /// </summary>
        /// <param name="updateEmployeesDto"></param>
        /// <returns></returns>
        Task<ResultDto<int>> UpdateX(UpdateEmployeesDto updateEmployeesDto);

        /// <summary>
        /// 删除员工
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> Delete(int id);

        /// <summary>
        /// 下线员工
        /// </summary>
        /// <param name="empID"></param>
        /// <param name="stationIp"></param>
        /// <param name="stationType"></param>
        /// <returns></returns>
        Task<bool> OfflineUser(string empID, string stationIp, string stationType);

        /// <summary>
        /// 在线人数
        /// </summary>
        /// <returns></returns>
        ResultDto<int> OnlineCount();
    }
}
