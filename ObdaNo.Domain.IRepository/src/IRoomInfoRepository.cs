using Domain.IRepository;
using Domain.Model;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.RoomInfo;
using ObdaNo.Domain.Model.QueryModels.RoomInfo;
using ObdaNo.Domain.Shared;

namespace ObdaNo.Domain.IRepository;

/// <summary>
/// 房间仓储接口
/// </summary>
public interface IRoomInfoRepository : IBaseRepository<RoomInfo>
{
    Task<List<RoomInfosDto>> QueryRoomInfo(RoomInfoQueryModel queryRoomInfoDto, PaginationModel paginationModel = default);

    Task<List<RoomStatusDto>> GetRoomStatusData(GetRoomStatusDto getRoomStatusDto, SystemConfig systemConfig);

    /// <summary>
    /// 房态图-房间列表页面。有统计信息
    /// </summary>
    Task<RoomStatusPagerDto> GetRoomStatusDataPager(RoomStatusQueryModel queryModel, PaginationModel paginationModel, SystemConfig systemConfig);
}
