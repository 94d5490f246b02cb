/*
 * Manages room types. Reads return pages, all records, one record by id or the record with the
 * largest Id, each wrapped in a success result. Create, Update and Delete each check the
 * operator's permission on the room-type menu, then check that the data is valid and the type code
 * is unique (or, for Delete, that no rooms use the type). Only then do they write to the store,
 * add an audit entry and notify every connected SignalR client with "OnEntityChanged" and the
 * entity name. Audit and notification run only after the store write succeeds.
 */
using Application;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Application.Contracts;
using ObdaNo.Application.SignalRs.Server;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;
using Furion.Localization;
using Microsoft.AspNetCore.SignalR;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Application
{
    /// <summary>
    /// 房间类型接口服务
    /// </summary>
    public class RoomTypeServices : BaseServices<RoomType>, IRoomTypeServices, ITransient
    {
        /// <summary>
        /// Used only by Delete, to refuse removing a type that rooms still reference.
        /// </summary>
        private readonly IRoomInfoServices _RoomInfoServices;
        private readonly ISysOperatorPowerServices _OperatorPowerServices;
        private readonly ISysLogServices _LogServices;
        /// <summary>
        /// Broadcasts to all connected clients after each successful write so they can refresh
        /// their room-type data.
        /// </summary>
        private readonly IHubContext<ServerHub> _HubContext;
        /// <summary>
        /// 房间类型接口服务构造函数
        /// </summary>
        /// <param name="roomTypeRepository"></param>
        /// <param name="roomInfoServices"></param>
        /// <param name="sysOperatorPowerServices"></param>
        /// <param name="sysLogServices"></param>
        /// <param name="hubContext"></param>
        public RoomTypeServices(IRoomTypeRepository roomTypeRepository, IRoomInfoServices roomInfoServices, ISysOperatorPowerServices sysOperatorPowerServices, ISysLogServices sysLogServices,
            IHubContext<ServerHub> hubContext) : base(roomTypeRepository)
        {
            _RoomInfoServices = roomInfoServices;
            _OperatorPowerServices = sysOperatorPowerServices;
            _LogServices = sysLogServices;
            _HubContext = hubContext;
        }
        #region 查询相关
        /// <summary>
        /// 获取房间类型列表
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public async Task<ResultDto<PageModel<RoomType>>> SyncData(int pageIndex, int pageSize = 500)
        {
            // With the default page size of 500, page 2 holds records 501 to 1000, as far as
            // QueryPage numbers pages from 1.
            var data = await QueryPage(pageIndex: pageIndex, pageSize: pageSize);
            return Success(data);
        }

        /// <summary>
        /// 获取所有房间类型
        /// </summary>
        /// <returns></returns>
        public async Task<ResultDto<List<RoomType>>> ReadAll()
        {
            var data = await Query();
            return Success(data);
        }

        /// <summary>
        /// 根据ID查询单个房间类型
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<ResultDto<RoomType>> Read(int id)
        {
            // The result is wrapped as success whether or not a record matched, so callers must
            // test Data for null, as Delete does.
            var data = await QueryById(id);
            return Success(data);
        }

        /// <summary>
        /// 获取最大的ID
        /// </summary>
        /// <returns></returns>
        public async Task<ResultDto<RoomType>> ReadMax()
        {
            // Id is the key compared, so the whole record holding the largest Id comes back.
            var data = await QueryMax(b => b.Id);
            return Success(data);
        }
        #endregion
        #region 操作相关
        /// <summary>
        /// Shared by Create and Update. It returns the first failure found, checking permission
        /// first, then code, name, price and card count. On success it carries the entity's Id.
        /// </summary>
        private async Task<ResultDto<int>> Valid(RoomType roomType)
        {
            var resultDto = await _OperatorPowerServices.CheckPower((int)MenuId.房间类型管理, "");
            if (!resultDto.Succeeded)
            {
                return Fail<int>(resultDto.Errors);
            }
            if (roomType is null || roomType.TypeCode.IsNullOrEmpty())
            {
                return Fail<int>(L.Text["类型代码不能为空"]);
            }
            if (roomType is null || roomType.TypeName.IsNullOrEmpty())
            {
                return Fail<int>(L.Text["类型名称不能为空"]);
            }
            // Prices from 0 to 1,000,000 pass. For example, -1 or 1000001 is rejected with the
            // value placed in the message.
            if (roomType.RoomPrice is < 0 or > 1000000)
            {
                return Fail<int>(L.Text["值({0})超出范围", roomType.RoomPrice!]);
            }
            // The upper bound is 65535, so a count of 70000 is rejected.
            if (roomType.MaxCardCount is < 0 or > ushort.MaxValue)
            {
                return Fail<int>(L.Text["值({0})超出范围", roomType.MaxCardCount]);
            }
            return Success<int>(roomType.Id);
        }

        /// <summary>
        /// 新增房间类型
        /// </summary>
        /// <param name="roomType"></param>
        /// <returns></returns>
        public async Task<ResultDto<int>> Create(RoomType roomType)
        {
            var resultDto = await Valid(roomType);
            if (!resultDto.Succeeded)
            {
                return resultDto;
            }
            // Type codes must be unique across all stored room types before an insert.
            if (await Any(r => r.TypeCode == roomType.TypeCode))
            {
                return Fail<int>(L.Text["类型代码已存在"]);
            }
            var id = await Add(roomType);
            // Add reports the new key, and a value of zero or less is treated as a failed insert.
            if (id <= 0)
            {
                return Fail<int>(L.Text["新增房间类型失败"]);
            }
            // The generated key is copied back so the audit entry and the returned result both
            // carry it.
            roomType.Id = id;
            await _LogServices.AuditAdd(nameof(RoomTypeServices), roomType, "Create");
            await _HubContext.Clients.All.SendAsync("OnEntityChanged", nameof(RoomType));
            return Success(id);
        }

        /// <summary>
        /// 更新房间类型
        /// </summary>
        /// <param name="roomType"></param>
        /// <returns></returns>
        public async Task<ResultDto<int>> Update(RoomType roomType)
        {
            var resultDto = await Valid(roomType);
            if (!resultDto.Succeeded)
            {
                return resultDto;
            }
            // The stored record is looked up by Id, and its state is kept as the "before"
            // snapshot for the audit entry, so it must be read before base.Update runs.
            var dbRoomType = await Single(r => r.Id == roomType.Id);
            if (dbRoomType is null)
            {
                return Fail<int>(L.Text["房间类型不存在"]);
            }
            // The record being updated is left out, so keeping its own unchanged code does not
            // count as a duplicate.
            if (await Any(r => r.Id != roomType.Id && r.TypeCode == roomType.TypeCode))
            {
                return Fail<int>(L.Text["类型代码已存在"]);
            }
            if (!await base.Update(roomType))
            {
                return Fail<int>(L.Text["更新房间类型失败"]);
            }
            // The before state read earlier and the incoming state are logged together, so the
            // entry shows what changed.
            await _LogServices.AuditUpdate(nameof(RoomTypeServices), dbRoomType, roomType, "Update");
            await _HubContext.Clients.All.SendAsync("OnEntityChanged", nameof(RoomType));
            return Success(roomType.Id);
        }

        /// <summary>
        /// 根据ID删除房间类型
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<ResultDto<bool>> Delete(int id)
        {
            // Delete does not go through Valid, so the permission check is repeated here.
            var resultDto = await _OperatorPowerServices.CheckPower((int)MenuId.房间类型管理, "");
            if (!resultDto.Succeeded)
            {
                return Fail<bool>(resultDto.Errors);
            }
            var roomTypeResult = await Read(id);
            var dbRoomType = roomTypeResult.Data;
            if (dbRoomType is null)
            {
                return Fail<bool>(L.Text["记录不存在,删除失败"]);
            }
            var roomInfoResult = await _RoomInfoServices.ReadByRoomTypeId(dbRoomType.Id);
            var dbRoomInfoList = roomInfoResult.Data;
            // If the room list is null, the comparison is false and deletion goes ahead, the same
            // as for an empty list.
            if (dbRoomInfoList?.Count > 0)
            {
                return Fail<bool>(L.Text["客房信息表正在使用此数据，不能删除！"]);
            }
            // Calls the base-class overload that takes the entity, not this method's id overload.
            if (!await Delete(dbRoomType))
            {
                return Fail<bool>(L.Text["删除房间类型失败"]);
            }
            await _LogServices.AuditDelete(nameof(RoomTypeServices), dbRoomType, "Delete");
            // Clients get the same notification as for create and update, so one handler covers
            // all three changes.
            await _HubContext.Clients.All.SendAsync("OnEntityChanged", nameof(RoomType));
            return Success<bool>(true);
        }
        #endregion
    }
}
