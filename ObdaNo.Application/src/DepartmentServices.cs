/*
 * Exposes Department records as a dynamic API through the shared BaseServices query helpers. One
 * call returns a page for syncing and the other returns the full list, each wrapped in a Success
 * result.
 */
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using Domain.Model;
using ObdaNo.Domain.Shared;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Application.Contracts.Dtos;
using Application;
using System.Linq.Expressions;

namespace ObdaNo.Application
{


    public class DepartmentServices : BaseServices<Department>, IDepartmentServices, ITransient, IPrivateDependency, IDynamicApiController
    {
        public DepartmentServices(IDepartmentRepository departmentRepository) : base(departmentRepository) { }

        /// <summary>
        /// 同步数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public async Task<ResultDto<PageModel<Department>>> SyncData(int pageIndex, int pageSize = 500)
        {
            // The first argument is null and "Id" is passed last. pageSize falls back to 500 when
            // omitted. Despite its name, err holds the page, not an error.
            var err = await QueryPage(null, pageIndex, pageSize, "Id");

            return Success(err);
        }


        /// <summary>
        /// 获取全部
        /// </summary>
        /// <returns></returns>
        public async Task<ResultDto<List<Department>>> GetAll()
        {
            // Unlike SyncData, no page size bounds this result.
            var res = await Query();
            return Success(res);
        }
    }
    
}
