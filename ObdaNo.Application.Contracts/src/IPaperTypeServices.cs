using Furion.DynamicApiController;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 证件类型服务接口
    /// </summary>
    public interface IPaperTypeServices : IBaseServices<PaperType>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// SyncData is paged by pageIndex and pageSize. A caller pulling every row keeps asking for
        /// the next page until a page comes back short.
        /// </summary>
        public const string SyncDataUrl = "/Api/PaperType/SyncData";
        public const string ReadAllUrl = "/Api/PaperType/ReadAll";
        public const string ReadUrl = "/Api/PaperType/Read";
        public const string CreateUrl = "/Api/PaperType/Create";
        /// <summary>
        /// This path ends in UpdateX because the method is named UpdateX. The two must change
        /// together or clients posting to this constant will miss the action.
        /// </summary>
        public const string UpdateUrl = "/Api/PaperType/UpdateX";
        /// <summary>
        /// Delete returns a bool result rather than the affected row count. This differs from
        /// Create and UpdateX, which return an int.
        /// </summary>
        public const string DeleteUrl = "/Api/PaperType/Delete";

        /// <summary>
        /// 分页获取数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<ResultDto<PageModel<PaperType>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 获取全部数据
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<List<PaperType>>> ReadAll();

        /// <summary>
        /// 读取
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<ResultDto<PaperType>> Read(int id);

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="paperType"></param>
        /// <returns></returns>
        Task<ResultDto<int>> Create(PaperType paperType);

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="inputPaperType"></param>
        /// <returns></returns>
        Task<ResultDto<int>> UpdateX(PaperType inputPaperType);

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> Delete(int id);
    }
}
