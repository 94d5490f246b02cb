using ObdaNo.Domain.Model.Dtos.RoomCardCodeList;
using Furion.DynamicApiController;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 房间和卡片关联信息服务接口
    /// </summary>
    public interface IRoomCardCodeListServices : IBaseServices<RoomCardCodeList>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// SyncData is the only route constant here. AddRoomCard, DeleteRoomCard and GetRoomCard
        /// have none, so clients cannot reach them through a constant from this interface.
        /// </summary>
        public const string SyncDataUrl = "/Api/RoomCardCodeList/SyncData";

        /// <summary>
        /// 分页获取数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<ResultDto<PageModel<RoomCardCodeList>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 新增房卡绑定
        /// </summary>
        /// <param name="roomCardCodeList"></param>
        /// <returns></returns>
        Task<bool> AddRoomCard(RoomCardCodeList roomCardCodeList);

        /// <summary>
        /// 删除房卡绑定
        /// </summary>
        /// <param name="roomCardCodeList"></param>
        /// <returns></returns>
        Task<ResultDto<string>> DeleteRoomCard(RoomCardCodeList roomCardCodeList);

        /// <summary>
        /// 获取房间关联卡片状态
        /// </summary>
        /// <returns></returns>
        Task<ResultDto<List<CardState>>> GetRoomCard(GetRoomCardDto getCardListDto);
    }
}
