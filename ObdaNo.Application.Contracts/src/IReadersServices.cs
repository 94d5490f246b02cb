using Furion.DynamicApiController;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 读卡器服务接口
    /// </summary>
    public interface IReadersServices : IBaseServices<Readers>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// Like the other services, readers are synced page by page through pageIndex and pageSize.
        /// </summary>
        public const string SyncDataUrl = "/Api/Readers/SyncData";
        /// <summary>
        /// GetOrCreate takes the local reader description. Calling it more than once for the same
        /// reader should return the existing row rather than add a new one.
        /// </summary>
        public const string GetOrCreateUrl = "/Api/Readers/GetOrCreate";
        /// <summary>
        /// Read takes a Readers object, not an id. Lookup goes by the fields set on that object.
        /// </summary>
        public const string ReadUrl = "/Api/Readers/Read";
        public const string CreateUrl = "/Api/Readers/Create";

        /// <summary>
        /// 分页获取数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<ResultDto<PageModel<Readers>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 获取或创建本机读卡器
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<Readers>> GetOrCreate(Readers localReader);

        /// <summary>
        /// 读取
        /// </summary>
        /// <param name="readers"></param>
        /// <returns></returns>
        Task<ResultDto<Readers>> Read(Readers readers);

        /// <summary>
        /// 增加
        /// </summary>
        /// <param name="readers"></param>
        /// <returns></returns>
        Task<ResultDto<int>> Create(Readers readers);
    }
}
