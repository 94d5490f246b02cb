using Furion.DynamicApiController;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 房型服务接口
    /// </summary>
    public interface IRoomTypeServices : IBaseServices<RoomType>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// Room types are synced through the same paged SyncData pattern as the other entities.
        /// </summary>
        public const string SyncDataUrl = "/Api/RoomType/SyncData";
        public const string ReadAllUrl = "/Api/RoomType/ReadAll";
        public const string ReadUrl = "/Api/RoomType/Read";
        /// <summary>
        /// ReadMax returns a single room type found by reading from the end. Callers get one
        /// record, not a list.
        /// </summary>
        public const string ReadMaxUrl = "/Api/RoomType/ReadMax";
        public const string CreateUrl = "/Api/RoomType/Create";
        /// <summary>
        /// Unlike PaperType, RoomType uses the plain name Update, so its route has no suffix. Each
        /// constant must still match its own method name.
        /// </summary>
        public const string UpdateUrl = "/Api/RoomType/Update";
        /// <summary>
        /// Delete returns a bool result. A room type that rooms still reference through
        /// ReadByRoomTypeId may be refused.
        /// </summary>
        public const string DeleteUrl = "/Api/RoomType/Delete";

        /// <summary>
        /// 分页获取数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<ResultDto<PageModel<RoomType>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 读取所有数据
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<List<RoomType>>> ReadAll();

        /// <summary>
        /// 读取
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<ResultDto<RoomType>> Read(int id);

        /// <summary>
        /// 从后向前读取一条符合条件的记录
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<RoomType>> ReadMax();

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="roomType"></param>
        /// <returns></returns>
        Task<ResultDto<int>> Create(RoomType roomType);

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="roomType"></param>
        /// <returns></returns>
        Task<ResultDto<int>> Update(RoomType roomType);

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> Delete(int id);
    }
}
