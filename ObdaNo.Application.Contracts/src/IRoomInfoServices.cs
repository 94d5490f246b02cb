using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Models.RoomInfo;
using ObdaNo.Domain.Model.QueryModels.RoomInfo;
using Furion.DynamicApiController;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 房间信息服务接口
    /// </summary>
    public interface IRoomInfoServices : IBaseServices<RoomInfo>, ITransient, IPrivateDependency, IDynamicApiController
    {
        /// <summary>
        /// Every path below must match the route Furion builds from the method name. Note that
        /// UpdateUrl points to Update2 because that is the method's name.
        /// </summary>
        public const string SyncDataUrl = "/Api/RoomInfo/SyncData";
        public const string QueryRoomInfoUrl = "/Api/RoomInfo/QueryRoomInfo";
        public const string ReadUrl = "/Api/RoomInfo/Read";
        /// <summary>
        /// ReadMaxLayerSN and ReadMaxLayerCode both return a short. A building with more layer
        /// numbers than a short can hold cannot be represented here.
        /// </summary>
        public const string ReadMaxLayerSNUrl = "/Api/RoomInfo/ReadMaxLayerSN";
        /// <summary>
        /// The list lookups take many lock numbers or room names in one call. Callers resolving
        /// several rooms send them together instead of looping over ReadByLockNo.
        /// </summary>
        public const string ReadByLockNoListUrl = "/Api/RoomInfo/ReadByLockNoList";
        public const string ReadByRoomNameListUrl = "/Api/RoomInfo/ReadByRoomNameList";
        public const string ReadByLockNoUrl = "/Api/RoomInfo/ReadByLockNo";
        public const string ReadByRoomNameUrl = "/Api/RoomInfo/ReadByRoomName";
        public const string ReadMaxLayerCodeUrl = "/Api/RoomInfo/ReadMaxLayerCode";
        public const string CreateUrl = "/Api/RoomInfo/Create";
        public const string BatchCreateUrl = "/Api/RoomInfo/BatchCreate";
        /// <summary>
        /// The Update2 name is part of the route. Renaming the method to Update without changing
        /// this string moves the endpoint away from this path.
        /// </summary>
        public const string UpdateUrl = "/Api/RoomInfo/Update2";
        public const string BatchUpdateUrl = "/Api/RoomInfo/BatchUpdate";
        /// <summary>
        /// Sets the installation-card flag for the room described by the DTO. The int result is the
        /// value the service reports for the update.
        /// </summary>
        public const string UpdateIsMakeInstallCardUrl = "/Api/RoomInfo/UpdateIsMakeInstallCard";
        public const string DeleteUrl = "/Api/RoomInfo/Delete";
        /// <summary>
        /// DeleteSelect returns a string result for the whole batch rather than one bool per room.
        /// CheckRoomInUsed exists so rooms still in use can be reported instead of removed.
        /// </summary>
        public const string DeleteSelectUrl = "/Api/RoomInfo/DeleteSelect";
        public const string AddSubRoomUrl = "/Api/RoomInfo/AddSubRoom";
        /// <summary>
        /// CopyRoom and AddSubRoom take the source room as a DTO and return the newly created
        /// RoomInfo.
        /// </summary>
        public const string CopyRoomUrl = "/Api/RoomInfo/CopyRoom";
        /// <summary>
        /// CopyLayer returns a plain ResultDto with no payload. Callers learn only whether the copy
        /// succeeded.
        /// </summary>
        public const string CopyLayerUrl = "/Api/RoomInfo/CopyLayer";
        public const string GetRoomStatusDataUrl = "/Api/RoomInfo/GetRoomStatusData";
        /// <summary>
        /// GetRoomStatusDataPager wraps its rows in RoomStatusPagerDto, while GetRoomStatusData
        /// returns the full list for the given filter.
        /// </summary>
        public const string GetRoomStatusDataPagerUrl = "/Api/RoomInfo/GetRoomStatusDataPager";
        /// <summary>
        /// The four status-change routes below all key on roomName, not id. The name must match the
        /// room exactly as stored.
        /// </summary>
        public const string ChangeToMaintainingUrl = "/Api/RoomInfo/ChangeToMaintaining";
        public const string ChangeToVacantDirtyUrl = "/Api/RoomInfo/ChangeToVacantDirty";
        public const string ChangeToVacantCleanUrl = "/Api/RoomInfo/ChangeToVacantClean";
        /// <summary>
        /// ProcessBadRoomStatus moves a room whose online status is abnormal to checked-out. Its
        /// only input is the room name.
        /// </summary>
        public const string ProcessBadRoomStatusUrl = "/Api/RoomInfo/ProcessBadRoomStatus";

        /// <summary>
        /// 分页获取数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<ResultDto<PageModel<RoomInfo>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 查询房间信息下载
        /// </summary>
        /// <param name="queryDto"></param>
        /// <returns></returns>
        Task<ResultDto<List<RoomInfosDto>>> QueryRoomInfo(RoomInfoQueryModel queryDto);

        /// <summary>
        /// 读取
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<ResultDto<RoomInfo>> Read(int id);

        /// <summary>
        /// 读取指定楼宇的最大楼层层号
        /// </summary>
        /// <param name="buildingCode"></param>
        /// <param name="layerCode"></param>
        /// <returns></returns>
        Task<ResultDto<short>> ReadMaxLayerSN(string buildingCode, string layerCode);

        /// <summary>
        /// 读房型
        /// </summary>
        /// <param name="roomTypeId"></param>
        /// <returns></returns>
        Task<ResultDto<List<RoomInfo>>> ReadByRoomTypeId(int roomTypeId);

        /// <summary>
        /// 读楼宇
        /// </summary>
        /// <param name="buildingCode"></param>
        /// <returns></returns>
        Task<ResultDto<List<RoomInfo>>> ReadByBuildingCode(string buildingCode);

        /// <summary>
        /// 读楼层
        /// </summary>
        /// <param name="layerCode"></param>
        /// <returns></returns>
        Task<ResultDto<List<RoomInfo>>> ReadByLayerCode(string layerCode);

        /// <summary>
        /// 读区段
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        Task<ResultDto<List<RoomInfo>>> ReadByAreaCode(int areaCode);

        /// <summary>
        /// 以列表批量读取多个锁号
        /// </summary>
        /// <param name="lockNoList"></param>
        /// <returns></returns>
        Task<ResultDto<List<RoomInfo>>> ReadByLockNoList(List<string> lockNoList);

        /// <summary>
        /// 以列表批量读取多个房间名
        /// </summary>
        /// <param name="roomNameList"></param>
        /// <returns></returns>
        Task<ResultDto<List<RoomInfo>>> ReadByRoomNameList(List<string> roomNameList);

        /// <summary>
        /// 按锁号读取
        /// </summary>
        /// <param name="lockNo"></param>
        /// <returns></returns>
        Task<ResultDto<RoomInfo>> ReadByLockNo(string lockNo);

        /// <summary>
        /// 按房间名读取
        /// </summary>
        /// <param name="roomName"></param>
        /// <returns></returns>
        Task<ResultDto<RoomInfo>> ReadByRoomName(string roomName);

        /// <summary>
        /// 读取指定楼宇的最大层代码
        /// </summary>
        /// <param name="buildingCode"></param>
        /// <returns></returns>
        Task<ResultDto<short>> ReadMaxLayerCode(string buildingCode);

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="roomInfo"></param>
        /// <returns></returns>
        Task<ResultDto<int>> Create(RoomInfo roomInfo);

        /// <summary>
        /// 批量新增
        /// </summary>
        /// <param name="batchCreateRoomInfoDto"></param>
        /// <returns></returns>
        Task<ResultDto<string>> BatchCreate(BatchCreateRoomInfoDto batchCreateRoomInfoDto);

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="roomInfo"></param>
        /// <returns></returns>
        Task<ResultDto<int>> Update2(RoomInfo roomInfo);

        /// <summary>
        /// 批量修改
        /// </summary>
        /// <param name="batchUpdateRoomInfoDto"></param>
        /// <returns></returns>
        Task<ResultDto<int>> BatchUpdate(BatchUpdateRoomInfoDto batchUpdateRoomInfoDto);

        /// <summary>
        /// 修改已制作房卡
        /// </summary>
        /// <param name="roomInfosDto"></param>
        /// <returns></returns>
        Task<ResultDto<int>> UpdateIsMakeInstallCard(RoomInfosDto roomInfosDto);

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> Delete(int id);

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="delList"></param>
        /// <returns></returns>
        Task<ResultDto<string>> DeleteSelect(List<RoomInfosDto> delList);

        /// <summary>
        /// 检查是否被使用
        /// </summary>
        /// <param name="checkRoomInfo"></param>
        /// <returns></returns>
        Task<bool> CheckRoomInUsed(RoomInfosDto checkRoomInfo);

        /// <summary>
        /// 增加子房间
        /// </summary>
        /// <param name="sourceRoomInfoDto"></param>
        /// <returns></returns>
        Task<ResultDto<RoomInfo>> AddSubRoom(RoomInfosDto sourceRoomInfoDto);

        /// <summary>
        /// 复制房间
        /// </summary>
        /// <param name="sourceRoomInfoDto"></param>
        /// <returns></returns>
        Task<ResultDto<RoomInfo>> CopyRoom(RoomInfosDto sourceRoomInfoDto);

        /// <summary>
        /// 复制楼层
        /// </summary>
        /// <param name="copyLayerDto"></param>
        /// <returns></returns>
        Task<ResultDto> CopyLayer(CopyLayerDto copyLayerDto);

        /// <summary>
        /// 更新房间状态为已退房
        /// </summary>
        /// <param name="updateRoomStatusToCheckOutDto"></param>
        /// <returns></returns>
        Task<bool> UpdateRoomStatusToCheckOut(UpdateRoomStatusToCheckOutDto updateRoomStatusToCheckOutDto);

        /// <summary>
        /// 获取房态列表
        /// </summary>
        /// <param name="getRoomStatusDto"></param>
        /// <returns></returns>
        Task<ResultDto<List<RoomStatusDto>>> GetRoomStatusData(GetRoomStatusDto getRoomStatusDto);

        /// <summary>
        /// 获取房态列表(前端分页)
        /// </summary>
        /// <param name="queryDto"></param>
        /// <returns></returns>
        Task<ResultDto<RoomStatusPagerDto>> GetRoomStatusDataPager(QueryDto<RoomStatusQueryModel> queryDto);

        /// <summary>
        /// 将指定房态改为维修中
        /// </summary>
        /// <param name="roomName"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> ChangeToMaintaining(string roomName);

        /// <summary>
        /// 将房态改为'中间状态'
        /// </summary>
        /// <param name="roomName"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> ChangeToVacantDirty(string roomName);

        /// <summary>
        /// 将房态改为空房
        /// </summary>
        /// <param name="roomName"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> ChangeToVacantClean(string roomName);

        /// <summary>
        /// 将在线异常的房态改为退房
        /// </summary>
        /// <param name="roomName"></param>
        /// <returns></returns>
        Task<ResultDto<bool>> ProcessBadRoomStatus(string roomName);

        /// <summary>
        /// 自动将房态改为空房
        /// </summary>
        /// <returns></returns>
        Task AutoSwichVacantClean();
    }
}
