using System.Collections.Generic;
using System.Threading.Tasks;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;
using Furion.DynamicApiController;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 部门表服务
    /// </summary>
    public interface IDepartmentServices : IBaseServices<Department>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// 同步数据的url
        /// </summary>
        public const string SyncDataUrl = "/Api/Department/SyncData";

        /// <summary>
        /// 查询所有部门
        /// </summary>
        public const string GetAllUrl = "/Api/Department/GetAll";


        /// <summary>
        ///     同步状态表
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<PageModel<Department>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 读取所有的部门数据
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<List<Department>>> GetAll();
    }
}
