/*
 * Stores and manages guest room records. It validates and inserts single rooms, generates a
 * numbered range of rooms on one floor, and copies rooms, suites and whole floors. It also edits
 * rooms, deletes rooms that are not in use, and moves rooms between status codes: 1 blocks manual
 * status changes, 2 is under repair, 3 is vacant dirty and 0 is vacant clean. Each insert path
 * builds the room's lock number from its building, floor, room and sub-room codes through the
 * common services, and rejects or skips a room whose four codes or room name already exist. Writes
 * that span several rows, or that also update the building's room-name prefix, run inside one
 * unit-of-work transaction that is committed only after every step has succeeded. Simple reads go
 * through the inherited base helpers, while filtered room lists and status reports are delegated
 * to the room repository.
 */
using Application;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.RoomInfo;
using ObdaNo.Domain.Model.QueryModels.RoomInfo;
using ObdaNo.Domain.Shared;
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.Localization;
using Furion.UnifyResult;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ObdaNo.Application;

/// <summary>
/// Registered as a transient service and exposed through Furion as a dynamic API controller, so
/// each public method not marked NonAction is published as an endpoint.
/// </summary>
public class RoomInfoServices : BaseServices<RoomInfo>, IRoomInfoServices, ITransient, IDynamicApiController
{
    /// <summary>
    /// The same repository is passed to the base class for the generic helpers. It is kept here for
    /// the custom queries QueryRoomInfo, GetRoomStatusData and GetRoomStatusDataPager.
    /// </summary>
    private IRoomInfoRepository _roomInfoRepository;
    /// <summary>
    /// Supplies System_DelayTimeToEmpty, which decides whether a checked-out room becomes vacant
    /// clean at once or vacant dirty, and when AutoSwichVacantClean later cleans it. It is also
    /// handed to the repository's status queries.
    /// </summary>
    private SystemConfig _systemConfig;
    private ISysOperatorPowerServices _sysOperatorPowerServices;
    private ICommonServices _commonServices;
    private ISysLogServices _sysLogServices;

    /// <summary>
    /// Passing the repository to the base constructor is what makes the inherited Query, Single,
    /// Any, Add, Update and QueryPage calls below operate on RoomInfo rows.
    /// </summary>
    public RoomInfoServices(IRoomInfoRepository roomInfoRepository, SystemConfig systemConfig, ISysOperatorPowerServices sysOperatorPowerServices,
        ICommonServices commonServices, ISysLogServices sysLogServices) : base(roomInfoRepository)
    {
        _roomInfoRepository = roomInfoRepository;
        _systemConfig = systemConfig;
        _sysOperatorPowerServices = sysOperatorPowerServices;
        _commonServices = commonServices;
        _sysLogServices = sysLogServices;
    }

    /// <summary>
    /// Pages through all rooms with no filter, 500 rows per page unless the caller asks otherwise.
    /// </summary>
    public async Task<ResultDto<PageModel<RoomInfo>>> SyncData(int pageIndex, int pageSize = 500)
    {
        var data = await this.QueryPage(null, pageIndex, pageSize);
        return Success(data);
    }

    public async Task<ResultDto<List<RoomInfosDto>>> QueryRoomInfo(RoomInfoQueryModel queryDto)
    {
        // The current user is filled in only when a building-power check is requested and no
        // operator was named. An operator id supplied by the caller is kept as it is.
        if (queryDto.CheckBuildingPower.GetValueOrDefault() && queryDto.CheckOperatorID.IsNullOrEmpty())
        {
            queryDto.CheckOperatorID = _commonServices.GetUserId();
        }
        var list = await _roomInfoRepository.QueryRoomInfo(queryDto);
        return Success(list);
    }

    /// <summary>
    /// 获取指定编号的房间信息。
    /// </summary>
    /// <param name="id">房间信息的标识编号。</param>
    /// <returns>返回包含房间信息的结果。</returns>
    public async Task<ResultDto<RoomInfo>> Read(int id)
    {
        var roomInfo = await this.QueryById(id);
        return Success(roomInfo);
    }

    /// <summary>
    /// Despite its name, this returns the smallest floor sequence number not yet used by any room
    /// on the given building and floor. For example, if rooms hold 1, 2 and 4, the result is 3.
    /// </summary>
    public async Task<ResultDto<short>> ReadMaxLayerSN(string buildingCode, string layerCode)
    {
        // The candidates are 1 to 255, and every number already used on this floor is removed from
        // the list.
        var layerSNs = Enumerable.Range(1, 255).ToList();
        var roomInfos = await this.Query(r => r.BuildingCode == buildingCode && r.LayerCode == layerCode);
        foreach (var ri in roomInfos)
        {
            if (ri.LayerSN.HasValue)
            {
                layerSNs.Remove(ri.LayerSN.Value);
            }
        }
        // When all 255 numbers are taken the list is empty, FirstOrDefault yields 0, and the
        // caller receives 0 rather than a failure.
        var sn = layerSNs.FirstOrDefault();
        return Success((short)sn);
    }

    [NonAction]
    public async Task<ResultDto<List<RoomInfo>>> ReadByRoomTypeId(int roomTypeId)
    {
        var data = await this.Query(r => r.RoomTypeId == roomTypeId);
        return Success(data);
    }

    [NonAction]
    public async Task<ResultDto<List<RoomInfo>>> ReadByBuildingCode(string buildingCode)
    {
        var data = await this.Query(r => r.BuildingCode == buildingCode);
        return Success(data);
    }

    /// <summary>
    /// Floor codes are stored as three-digit zero-padded strings, so "5" is turned into "005"
    /// before matching.
    /// </summary>
    [NonAction]
    public async Task<ResultDto<List<RoomInfo>>> ReadByLayerCode(string layerCode)
    {
        layerCode = layerCode.PadLeft(3, '0');
        var data = await this.Query(r => r.LayerCode == layerCode);
        return Success(data);
    }

    /// <summary>
    /// 根据区域代码查询相关的房间信息列表。
    /// </summary>
    /// <param name="areaCode">区域的代码。</param>
    /// <returns>返回一个包含房间信息的结果对象，表示操作是否成功。</returns>
    [NonAction]
    public async Task<ResultDto<List<RoomInfo>>> ReadByAreaCode(int areaCode)
    {
        // A room matches when either its Area1 or its Area4 equals the code.
        var data = await this.Query(r => r.Area1 == areaCode || r.Area4 == areaCode);
        return Success(data);
    }

    /// <summary>
    /// 根据锁号列表异步读取房间信息。
    /// </summary>
    /// <param name="lockNoList">锁号列表，用于查询相应的房间信息。</param>
    /// <returns>返回一个包含房间信息列表的结果对象。</returns>
    public async Task<ResultDto<List<RoomInfo>>> ReadByLockNoList(List<string> lockNoList)
    {
        // Rooms without a lock number are excluded. The list's Contains becomes a set-membership
        // condition in the query.
        var data = await this.Query(r => r.LockNo != null && lockNoList.Contains(r.LockNo));
        return Success(data);
    }

    /// <summary>
    /// 根据房间名称列表异步查询房间信息。
    /// </summary>
    /// <param name="roomNameList">包含房间名称的列表，用于查询相应的房间信息。</param>
    /// <returns>返回一个包含房间信息的列表的结果对象。</returns>
    public async Task<ResultDto<List<RoomInfo>>> ReadByRoomNameList(List<string> roomNameList)
    {
        var data = await this.Query(r => roomNameList.Contains(r.RoomName));
        return Success(data);
    }

    /// <summary>
    /// 根据锁号异步读取房间信息。
    /// </summary>
    /// <param name="lockNo">锁号，用于查询相应的房间信息。</param>
    /// <returns>返回包含房间信息的 ResultDto 对象。</returns>
    public async Task<ResultDto<RoomInfo>> ReadByLockNo(string lockNo)
    {
        var data = await this.Single(r => r.LockNo != null && r.LockNo == lockNo);
        return Success(data);
    }

    /// <summary>
    /// 根据房间名称异步读取房间信息。
    /// </summary>
    /// <param name="roomName">房间名称，用于查询对应的房间信息。</param>
    /// <returns>返回包含房间信息的结果。</returns>
    public async Task<ResultDto<RoomInfo>> ReadByRoomName(string roomName)
    {
        var data = await this.Single(r => r.RoomName == roomName);
        return Success(data);
    }

    /// <summary>
    /// 异步获取指定楼栋中房间信息的最大楼层号。
    /// </summary>
    /// <param name="buildingCode">楼栋代码，用于标识要查询的楼栋。</param>
    /// <returns>返回一个结果对象，包含最大楼层号。</returns>
    public async Task<ResultDto<short>> ReadMaxLayerCode(string buildingCode)
    {
        // The rooms of the building are loaded into memory so the highest floor code can be picked
        // from them.
        var list = await this.Query(r => r.BuildingCode == buildingCode);
        // MaxBy compares the codes as strings, so this only gives the numeric maximum while the
        // codes share the three-digit zero padding. "010" beats "009", but an unpadded "10" would
        // lose to "9".
        var roomInfo = list.MaxBy(r => r.LayerCode);         //查询最大楼层号
        // A building with no rooms gives 0, so the method returns 1. A highest code of "012" gives
        // 12, so it returns 13.
        short max = roomInfo == null ? (short)0 : roomInfo.LayerCode.ToShort();
        return Success((short)(max + 1));
    }

    /// <summary>
    /// Shared validation for Create and Update2. It checks in order and stops at the first failure,
    /// then normalises the sub-room fields on the passed object. On success it returns the incoming
    /// Id, which callers use only as a success flag.
    /// </summary>
    private async Task<ResultDto<int>> Valid(RoomInfo roomInfo)
    {
        // The operator's permission for room information is checked before any field. A denial
        // returns the permission service's own errors.
        var rtn = await _sysOperatorPowerServices.CheckPower(SysFunctionsConsts.客房信息, "");
        if (!rtn) return Fail<int>(rtn.Errors);
        // A null room is rejected together with a missing building code, so the later checks can
        // read fields safely.
        if (roomInfo == null || !roomInfo.BuildingCode.IsNotNullOrEmpty())
            return Fail<int>(L.Text["楼栋不能为空"]);
        if (!roomInfo.LayerCode.IsNotNullOrEmpty())
            return Fail<int>(L.Text["楼层不合法"]);

        // The floor must convert to a value from 1 to 254; 0 and 255 are rejected.
        var layerCode = roomInfo.LayerCode.ToInt32();
        if (layerCode <= 0 || layerCode > 254)
            return Fail<int>(L.Text["楼层值({0})超出范围", roomInfo.LayerCode]);

        if (!roomInfo.RoomName.IsNotNullOrEmpty())
            return Fail<int>(L.Text["房号不能为空"]);

        if (!roomInfo.RoomCode.IsNotNullOrEmpty())
            return Fail<int>(L.Text["门锁号不能为空"]);

        // The door-lock room code must convert to a value from 1 to 3000000.
        int roomCode = roomInfo.RoomCode.ToInt32();
        if (roomCode <= 0 || roomCode > 3000000)
            return Fail<int>(L.Text["门锁号值({0})超出范围", roomInfo.RoomCode]);

        if(roomInfo.RoomTypeId == 0)
            return Fail<int>(L.Text["房间类型不能为空"]);

        // A card limit below 0 or above 65535 is rejected.
        if (roomInfo.MaxCardCount is < 0 or > 65535)
            return Fail<int>(L.Text["值({0})超出范围", roomInfo.MaxCardCount]);

        // A sub-room code is accepted only when RoomCode is at most five characters long.
        if (roomInfo.SubRoomCode.IsNotNullOrEmpty() && roomInfo.RoomCode.Length > 5) 
            return Fail<int>(L.Text["值({0})超出范围", roomInfo.SubRoomCode]);

        // A null sub-room code becomes an empty string, so the duplicate checks and lock-number
        // generation all compare the same value. An empty code marks a main lock (type 1) and any
        // other code marks a sub lock (type 2).
        if (roomInfo.SubRoomCode.IsNullOrEmpty())
        {
            roomInfo.SubRoomCode = string.Empty;
            roomInfo.LockType = 1;     //主锁
        }
        else
            roomInfo.LockType = 2;     //子锁


        return Success(roomInfo.Id);

    }
    /// <summary>
    /// Inserts one room. The order is: validate, reject duplicates, build lock numbers, fill a
    /// missing floor sequence number, then insert and update the building prefix together in one
    /// transaction. The audit entry is written after the commit.
    /// </summary>
    public async Task<ResultDto<int>> Create(RoomInfo roomInfo)
    {
        var resultDto = await Valid(roomInfo);      //先验证参数
        if (!resultDto)
        {
            return resultDto;
        }

        //增加对房间是否已经存在的判断
        if (await Any(r => r.RoomName == roomInfo.RoomName))
        {
            return Fail<int>(L.Text["房号已经存在了"]);
        }

        //增加对建筑信息是否已经存在的判断
        if (await Any(r => r.BuildingCode == roomInfo.BuildingCode && r.LayerCode == roomInfo.LayerCode && r.RoomCode == roomInfo.RoomCode && r.SubRoomCode == roomInfo.SubRoomCode || r.RoomName == roomInfo.RoomName))
        {
            // The condition above reads as "all four codes match, or the room name matches",
            // because && binds tighter than ||. Its name half is the same test made just before.
            return Fail<int>(L.Text["门锁参数重复：楼栋号、楼层号、房号、子房号不能同时重复"]);
        }

        //锁号 = 楼栋号(5位) + 楼层号(3位) + 房号(5位) + 子房号（1位）
        string lockNo = _commonServices.GenLockNo(roomInfo.BuildingCode, roomInfo.LayerCode, roomInfo.RoomCode, roomInfo.SubRoomCode);
        // Both lock-number fields receive the same generated value.
        roomInfo.LockNo = lockNo;
        roomInfo.SecondLockNo = lockNo;

        // A sequence number supplied by the caller is kept. Otherwise the first free number on the
        // floor is used; it is read before the insert, so this room is not counted yet.
        roomInfo.LayerSN ??= (await ReadMaxLayerSN(roomInfo.BuildingCode, roomInfo.LayerCode)).Data;
        roomInfo.CreateUser = _commonServices.GetUserId();
        roomInfo.CreateTime = DateTime.Now;

        // The transaction starts only after all read-only checks. It covers the insert and the
        // building prefix update, and any return before CommitTran skips the commit.
        using var tran = UnitOfWorkManage.BeginTran(useTran: true);              //开启事务
        var id = await Add(roomInfo);
        if (id <= 0)
        {
            return Fail<int>(L.Text["新增房间信息失败"]);
        }
        // The new key from Add is written back so the audit entry and the caller see the stored
        // Id.
        roomInfo.Id = id;

        // The building's room-name prefix is updated in the same transaction. If that fails, the
        // method returns before committing.
        var result = await UpdateBuildingReplaceNo(roomInfo);
        if (!result)
        {
            return result;
        }

        tran.CommitTran(useTran: true);
        // The audit is written only after a successful commit.
        await _sysLogServices.AuditAdd<RoomInfo>("RoomInfoServices", roomInfo);
        return Success(id);
    }

    /// <summary>
    /// 更新建筑物的房间前缀编号。
    /// </summary>
    /// <param name="roomInfo">包含房间信息的对象，用于更新建筑物的房间前缀编号。</param>
    /// <returns>返回一个结果对象，表示操作是否成功。</returns>
    private async Task<ResultDto<int>> UpdateBuildingReplaceNo(RoomInfo roomInfo)
    {
        // The building service is resolved from the Furion container on every call rather than
        // injected.
        var _buildingServices = App.GetRequiredService<IBuildingServices>();
        // Only the building code and the room's prefix are set on this object. The building
        // service's UpdateBuildingReplaceNo works from these two values.
        var building = new Building
        {
            BuildingCode = roomInfo.BuildingCode,
            BuildingReplaceNo = roomInfo.BuildingReplaceNo
        };
        var result = await _buildingServices.UpdateBuildingReplaceNo(building);
        return result;
    }

    /// <summary>
    /// 批量创建房间信息的异步方法。
    /// </summary>
    /// <param name="batchCreateRoomInfoDto">包含批量创建房间信息所需数据的对象。</param>
    /// <returns>返回一个包含创建结果的任务。</returns>
    public async Task<ResultDto<string>> BatchCreate(BatchCreateRoomInfoDto batchCreateRoomInfoDto)
    {
        // Generates rooms numbered RoomNoStart to RoomNoEnd on one floor from the template in the
        // DTO. It repeats most of Valid's checks, but not the room name or room code checks,
        // because both are derived for each room here.
        var resultDto = await _sysOperatorPowerServices.CheckPower(SysFunctionsConsts.客房信息, "");
        if (!resultDto)
        {
            return Fail(resultDto.Errors);
        }

        var roomInfo = batchCreateRoomInfoDto.RoomInfo;
        if (!roomInfo.BuildingCode.IsNotNullOrEmpty())
            return Fail(L.Text["楼栋不能为空"]);
        if (!roomInfo.LayerCode.IsNotNullOrEmpty())
            return Fail(L.Text["楼层不合法"]);

        var layerCode = roomInfo.LayerCode.ToInt32();
        if (layerCode <= 0 || layerCode > 254)
            return Fail(L.Text["楼层值({0})超出范围", roomInfo.LayerCode]);

        if (roomInfo.RoomTypeId == 0)
            return Fail(L.Text["房间类型不能为空"]);

        if (roomInfo.MaxCardCount is < 0 or > 65535)
            return Fail(L.Text["值({0})超出范围", roomInfo.MaxCardCount]);

        // Both ends of the range must be positive, and the range is inclusive, so 1 to 10 yields
        // up to ten rooms.
        if (batchCreateRoomInfoDto.RoomNoStart <= 0 || batchCreateRoomInfoDto.RoomNoEnd <= 0)
            return Fail(L.Text["房号范围不能小于等于0"]);

        if (batchCreateRoomInfoDto.RoomNoStart > batchCreateRoomInfoDto.RoomNoEnd)
            return Fail(L.Text["起始房号不能大于结束房号"]);

        // Generated rooms are always main locks with no sub-room code.
        roomInfo.SubRoomCode = string.Empty;           //自动增加，子房号为空
        roomInfo.LockType = 1;                         //主锁

        int successCount = 0;

        using var tran = UnitOfWorkManage.BeginTran(useTran: true);      //开启事务
        // One transaction spans the whole range and the final prefix update. Rows that duplicate
        // an existing room are skipped silently instead of failing the batch.
        for (var roomNo = batchCreateRoomInfoDto.RoomNoStart;
            roomNo <= batchCreateRoomInfoDto.RoomNoEnd;
            roomNo++)
        {
            //过滤不需要的房号
            if (batchCreateRoomInfoDto.RoomNoFilter1 != null && roomNo.ToString().EndsWith(batchCreateRoomInfoDto.RoomNoFilter1.Value.ToString(), StringComparison.OrdinalIgnoreCase))
                continue;
            // Each configured filter skips room numbers whose decimal text ends with the filter's
            // digits. Filter 4 drops 4, 14 and 24; filter 13 drops 13 and 113.
            if (batchCreateRoomInfoDto.RoomNoFilter2 != null && roomNo.ToString().EndsWith(batchCreateRoomInfoDto.RoomNoFilter2.Value.ToString(), StringComparison.OrdinalIgnoreCase))
                continue;
            if (batchCreateRoomInfoDto.RoomNoFilter3 != null && roomNo.ToString().EndsWith(batchCreateRoomInfoDto.RoomNoFilter3.Value.ToString(), StringComparison.OrdinalIgnoreCase))
                continue;

            // The loop counter becomes the floor sequence number and is cast to short.
            roomInfo.LayerSN = (short)roomNo;
            // The floor code is converted to an integer and then joined to the sequence number
            // padded to two digits. Floor "003" with room 5 gives "305", and with room 12 gives
            // "312".
            var Ln = roomInfo.LayerCode.ToInt() + roomInfo.LayerSN.PadLeft(2, '0');
            roomInfo.RoomName = roomInfo.BuildingReplaceNo + Ln + roomInfo.SubRoomCode;
            // The room code is derived from the full room name by the common services, then
            // left-padded with zeros to five characters.
            roomInfo.RoomCode = _commonServices.GetRoomCodeByRoomName(roomInfo.RoomName);
            roomInfo.RoomCode = roomInfo.RoomCode.PadLeft(5, '0');

            //增加对建筑信息的判断,只有都不存在的情况下才新增,不对重复做处理
            if (!await Any(r => r.BuildingCode == roomInfo.BuildingCode && r.LayerCode == roomInfo.LayerCode && r.RoomCode == roomInfo.RoomCode && r.SubRoomCode == roomInfo.SubRoomCode || r.RoomName == roomInfo.RoomName))
            {
                //锁号 = 楼栋号(5位) + 楼层号(3位) + 房号(5位) + 子房号（1位）
                string lockNo = _commonServices.GenLockNo(roomInfo.BuildingCode, roomInfo.LayerCode, roomInfo.RoomCode, roomInfo.SubRoomCode);
                // The template object is changed and added again on every pass, so each insert
                // takes the codes, name and lock numbers computed in that iteration.
                roomInfo.LockNo = lockNo;
                roomInfo.SecondLockNo = lockNo;

                roomInfo.CreateUser = _commonServices.GetUserId();
                roomInfo.CreateTime = DateTime.Now;

                // Only inserts that return a positive key are counted. The count is what the
                // caller sees and what decides whether an audit is written.
                if (await Add(roomInfo) > 0)
                    successCount++;
            }
        }

        // The prefix update runs once after the loop, using the template's BuildingReplaceNo,
        // which is the same for every generated room. A failure returns before the commit.
        if (!(await UpdateBuildingReplaceNo(roomInfo)))
        {
            return Fail(L.Text["更新房间前缀失败"]);
        }

        tran.CommitTran(useTran: true);
        // The request is audited only when at least one room was added.
        if (successCount > 0)
        {
            await _sysLogServices.AuditOther("RoomInfoServices", JsonHelper.ToJson(batchCreateRoomInfoDto));
        }
        // The number of rooms added is returned as a string, together with a message that contains
        // that number.
        return Success(successCount.ToString(), L.Text["操作完成,总共增加{0}个房间", successCount]);
    }

    /// <summary>
    /// 更新房间信息（不更新锁的序列号）的异步方法。
    /// </summary>
    /// <param name="roomInfo">要更新的房间信息。</param>
    /// <returns>返回一个包含更新结果的任务。</returns>
    public async Task<ResultDto<int>> Update2(RoomInfo roomInfo)
    {
        // Updates an existing room by copying a fixed set of fields from the request onto the
        // stored row. Despite the summary above, the lock numbers are regenerated from the
        // possibly changed codes and saved as well.
        var resultDto = await Valid(roomInfo);
        if (!resultDto)
        {
            return resultDto;
        }

        // The stored row is loaded by Id. Edits are applied to this row, not to the incoming
        // object.
        var dbRoomInfo = await this.Single(r => r.Id == roomInfo.Id);
        if (dbRoomInfo == null)
        {
            return Fail<int>(L.Text["房号不存在"]);
        }

        //增加对房间是否已经存在的判断
        if (await Any(r => r.Id != roomInfo.Id && r.RoomName == roomInfo.RoomName))
        {
            // Both duplicate checks exclude the room's own Id, so saving a room without changing
            // its name or codes passes.
            return Fail<int>(L.Text["房号已经存在了"]);
        }

        //增加对建筑信息是否已经存在的判断
        if (await Any(r => r.Id != roomInfo.Id && r.BuildingCode == roomInfo.BuildingCode && r.LayerCode == roomInfo.LayerCode && r.RoomCode == roomInfo.RoomCode && r.SubRoomCode == roomInfo.SubRoomCode))
        {
            // This composite check has no room-name alternative, unlike Create; name uniqueness is
            // covered by the check just before it.
            return Fail<int>(L.Text["门锁参数重复：楼栋号、楼层号、房号、子房号不能同时重复"]);
        }

        //锁号 = 楼栋号(5位) + 楼层号(3位) + 房号(5位) + 子房号（1位）
        string lockNo = _commonServices.GenLockNo(roomInfo.BuildingCode, roomInfo.LayerCode, roomInfo.RoomCode, roomInfo.SubRoomCode);
        roomInfo.LockNo = lockNo;
        roomInfo.SecondLockNo = lockNo;

        // A missing sequence number is filled with the first free number on the target floor. The
        // stored row still holds its old number, so that number counts as used when the floor has
        // not changed.
        roomInfo.LayerSN ??= (await ReadMaxLayerSN(roomInfo.BuildingCode, roomInfo.LayerCode)).Data;

        using var tran = UnitOfWorkManage.BeginTran(useTran: true);      //开启事务

        // The snapshot is taken before Tracking and before any field is assigned, so the audit can
        // compare the stored values with the request.
        var originalRoomInfo = dbRoomInfo.ShallowCopy()!;
        Tracking(dbRoomInfo);

        // Only the fields below are overwritten. Status, occupancy data, card counts and creator
        // fields keep their stored values.
        dbRoomInfo.BuildingCode = roomInfo.BuildingCode;
        dbRoomInfo.LayerCode = roomInfo.LayerCode;
        dbRoomInfo.RoomCode = roomInfo.RoomCode;
        dbRoomInfo.SubRoomCode = roomInfo.SubRoomCode;
        dbRoomInfo.RoomName = roomInfo.RoomName;
        dbRoomInfo.RoomTypeId = roomInfo.RoomTypeId;
        dbRoomInfo.Area1 = roomInfo.Area1;
        dbRoomInfo.Area4 = roomInfo.Area4;
        dbRoomInfo.RoomPrice = roomInfo.RoomPrice;
        dbRoomInfo.MaxCardCount = roomInfo.MaxCardCount;
        dbRoomInfo.IsChanelMode = roomInfo.IsChanelMode;
        dbRoomInfo.IsGate = roomInfo.IsGate;
        dbRoomInfo.Remark = roomInfo.Remark;
        dbRoomInfo.LockNo = roomInfo.LockNo;
        dbRoomInfo.SecondLockNo = roomInfo.SecondLockNo;
        dbRoomInfo.LayerSN = roomInfo.LayerSN;
        dbRoomInfo.BuildingReplaceNo = roomInfo.BuildingReplaceNo;
        dbRoomInfo.LockType = roomInfo.LockType;

        dbRoomInfo.UpdateUser = _commonServices.GetUserId();
        dbRoomInfo.UpdateTime = DateTime.Now;

        if (!await Update(dbRoomInfo))
        {
            return Fail<int>(L.Text["更新房间信息失败"]);
        }

        // The building prefix is updated inside the same transaction as the room. A failure
        // returns before the commit.
        var result = await UpdateBuildingReplaceNo(roomInfo);
        if (!result)
        {
            return result;
        }

        tran.CommitTran(useTran: true);
        // The audit compares the original snapshot with the incoming request object.
        await _sysLogServices.AuditUpdate<RoomInfo>("RoomInfoServices", originalRoomInfo, roomInfo);
        return Success(roomInfo.Id);
    }

    /// <summary>
    /// 批量更新房间信息的异步方法。
    /// </summary>
    /// <param name="batchUpdateRoomInfoDto">包含批量更新房间信息所需数据的对象。</param>
    /// <returns>返回一个包含更新结果的任务。</returns>
    public async Task<ResultDto<int>> BatchUpdate(BatchUpdateRoomInfoDto batchUpdateRoomInfoDto)
    {
        // Rejects a null DTO or an empty Id list before any database work.
        if (batchUpdateRoomInfoDto.IsNullOrEmpty() || batchUpdateRoomInfoDto.UpdateIds.IsNullOrEmpty())
            return Fail<int>(L.Text["请勾选要更新的记录"]);

        // At least one of Area1, RoomTypeId, RoomPrice or Remark must be supplied. Every field
        // left null keeps each room's current value.
        if (batchUpdateRoomInfoDto.Area1 == null && batchUpdateRoomInfoDto.RoomTypeId == null && (batchUpdateRoomInfoDto.RoomPrice == null && batchUpdateRoomInfoDto.Remark == null))
        {
            return Fail<int>(L.Text["请指定要更新的内容"]);
        }

        using var tran = UnitOfWorkManage.BeginTran(useTran: true);      //开启事务
        // Ids that match no row are simply absent from the list. The success count is the number
        // of rows loaded, not the number of Ids sent.
        var updateList = await QueryByIds(batchUpdateRoomInfoDto.UpdateIds);
        foreach (var r in updateList)
        {
            Tracking(r);
            if (batchUpdateRoomInfoDto.Area1 != null)
            {
                r.Area1 = batchUpdateRoomInfoDto.Area1;
            }

            if (batchUpdateRoomInfoDto.RoomTypeId != null)
            {
                r.RoomTypeId = batchUpdateRoomInfoDto.RoomTypeId.Value;
            }

            if (batchUpdateRoomInfoDto.RoomPrice != null)
            {
                r.RoomPrice = batchUpdateRoomInfoDto.RoomPrice;
            }

            if (batchUpdateRoomInfoDto.Remark != null)
            {
                r.Remark = batchUpdateRoomInfoDto.Remark;
            }

            r.UpdateUser = _commonServices.GetUserId();
            r.UpdateTime = DateTime.Now;
            if (!await Update(r))
            {
                // The first row that fails to save rolls back every earlier row in the batch
                // before the failure is returned.
                tran.RollbackTran(useTran: true);
                return Fail<int>(L.Text["批量修改失败"]);
            }
        }

        tran.CommitTran(useTran: true);
        await _sysLogServices.AuditOther("RoomInfoServices", JsonHelper.ToJson(batchUpdateRoomInfoDto));
        return Success<int>(updateList.Count, L.Text["批量修改成功"]);
    }

    /// <summary>
    /// 更新房间是否已经制作房卡的标志位的异步方法。
    /// </summary>
    /// <param name="roomInfosDto">要更新的房间信息，包含房号和房卡制作标志。</param>
    /// <returns>返回一个包含房间编号的 ResultDto 对象。</returns>
    public async Task<ResultDto<int>> UpdateIsMakeInstallCard(RoomInfosDto roomInfosDto)
    {
        // The room is found by the DTO's rn as its room name, and only the mi flag and the update
        // time are changed.
        var dbRoomInfo = await this.Single(r => r.RoomName == roomInfosDto.rn);
        if (dbRoomInfo == null)
        {
            return Fail<int>(L.Text["房号不存在"]);
        }

        Tracking(dbRoomInfo);
        dbRoomInfo.IsMakeInstallCard = roomInfosDto.mi;
        dbRoomInfo.UpdateTime = DateTime.Now;
        if (!await Update(dbRoomInfo))
        {
            return Fail<int>(L.Text["更新房间信息失败"]);
        }

        return Success<int>(dbRoomInfo.Id);
    }
    public Task<ResultDto<bool>> Delete(int id)
    {
        return null;
    }

    /// <summary>
    /// 删除房间信息的异步方法。
    /// </summary>
    /// <param name="delList">要删除的房间信息的列表。</param>
    /// <returns>返回一个包含结果的任务。</returns>
    public async Task<ResultDto<string>> DeleteSelect(List<RoomInfosDto> delList)
    {
        // Rooms in use are counted as ignored rather than failing the call. Any failed delete
        // rolls back every row deleted before it.
        int ignoreCount = 0;
        int deletedCount = 0;

        using var tran = UnitOfWorkManage.BeginTran(useTran: true);      //开启事务
        foreach (var roomInfodDto in delList)
        {
            // The in-use test reads the current database row, so status values in the DTO are not
            // trusted.
            if (await CheckRoomInUsed(roomInfodDto))      //正在使用中的房间忽略
            {
                ignoreCount++;
                continue;
            }

            if (!(await DeleteById(roomInfodDto.Id)))
            {
                tran.RollbackTran(useTran: true);
                return Fail(L.Text["删除房间信息失败"]);
            }
            deletedCount++;
        }

        tran.CommitTran(useTran: true);
        // The audit records the full requested list, including the ignored entries.
        await _sysLogServices.AuditOther("RoomInfoServices", JsonHelper.ToJson(delList));
        return Success(L.Text["删除成功"].ToString(), L.Text["共删除{0}个房间,忽略{1}个正在使用的房间", deletedCount, ignoreCount]);
    }

    /// <summary>
    /// 检查指定的房间是否正在被使用。
    /// </summary>
    /// <param name="checkRoomInfo">包含要检查的房间信息的对象。</param>
    /// <returns>返回一个布尔值，表示房间是否正在被使用。</returns>
    [NonAction]
    public async Task<bool> CheckRoomInUsed(RoomInfosDto checkRoomInfo)
    {
        // The room is re-read from the database, and a missing row counts as not in use.
        var roomInfo = await base.Single(r => r.Id == checkRoomInfo.Id);            //从数据库中读取信息
        if (roomInfo == null)
        {
            return false;
        }

        //状态码等于1、2、3中的一个或者账单编号不为null时，则为真
        if (roomInfo.StatusCode is 1 or 2 or 3 || roomInfo.BillNo.IsNotNullOrEmpty())
        {
            // Status 1, 2 or 3, or any bill number, marks the room as in use without looking
            // further.
            return true;
        }
        
        // Even when status and bill number are clear, a bill-room row with the same four codes and
        // Status 0 still marks the room as in use.
        var _billRoomsServices = App.GetRequiredService<IBillRoomsServices>();
        var existsBillRooms = await _billRoomsServices.Single(b => b.BuildingCode == roomInfo.BuildingCode && b.LayerCode == roomInfo.LayerCode && b.RoomCode == roomInfo.RoomCode && b.SubRoomCode == roomInfo.SubRoomCode && b.Status ==0);  
        return existsBillRooms != null;
    }

    /// <summary>
    /// 添加套间的异步方法。
    /// </summary>
    /// <param name="sourceRoomInfoDto">源房间信息的传输对象。</param>
    /// <returns>返回添加的房间信息。</returns>
    public async Task<ResultDto<RoomInfo>> AddSubRoom(RoomInfosDto sourceRoomInfoDto)
    {
        // Adds a suite member next to an existing room. The loaded row itself serves as the
        // template and gets the next free sub-room letter; AddRoomCore then inserts it and writes
        // back the new key.
        var targetRoomInfo = await this.Single(r => r.Id == sourceRoomInfoDto.Id);
        if (targetRoomInfo == null)
        {
            return Fail<RoomInfo>(L.Text["新增套间失败"], targetRoomInfo);
        }

        //添加子房号
        var existsRoomInfos = await this.Query(r => r.BuildingCode == targetRoomInfo.BuildingCode && r.LayerCode == targetRoomInfo.LayerCode && r.RoomCode == targetRoomInfo.RoomCode);   //查询当前房间的所有信息
        // The candidates are the letters A to Z, and every letter already used for this building,
        // floor and room code is removed. If A and B are taken, the new suite member gets C; once
        // all 26 are taken, the call fails.
        var subRoomCodes = new List<string> { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };
        foreach (var r in existsRoomInfos)
        {

            if (r.SubRoomCode.IsNotNullOrEmpty())
            {
                subRoomCodes.Remove(r.SubRoomCode);
            }
        }

        if (subRoomCodes.Count == 0)
        {
            return Fail<RoomInfo>(L.Text["套房号已超出范围"], targetRoomInfo);
        }

        targetRoomInfo.SubRoomCode = subRoomCodes.First();

        //添加
        var result = await AddRoomCore(targetRoomInfo);
        // AddRoomCore rebuilds the room name, runs range and duplicate checks, resets occupancy
        // fields and inserts the row. Its failure result is passed back unchanged.
        if (!result)
        {
            return result;
        }

        return Success(targetRoomInfo, L.Text["新增套间成功"]);
    }

    /// <summary>
    /// 拷贝房间的异步方法。
    /// </summary>
    /// <param name="sourceRoomInfoDto">源房间信息的传输对象。</param>
    /// <returns>返回拷贝后的房间信息。</returns>
    public async Task<ResultDto<RoomInfo>> CopyRoom(RoomInfosDto sourceRoomInfoDto)
    {
        // Copies a room on its own floor. A suite member gets the next free sub-room letter under
        // the same room code. Any other room gets a new floor sequence number and a room code
        // derived from it.
        var targetRoomInfo = await this.Single(r => r.Id == sourceRoomInfoDto.Id);
        if (targetRoomInfo == null)
        {
            return Fail<RoomInfo>(L.Text["复制房间失败"], targetRoomInfo);
        }

        //接口调用时，如果源房间号是套房，则目标新增房号的子房号按顺序新增，否则子房号为空
        if (targetRoomInfo.SubRoomCode.IsNotNullOrEmpty())
        {
            // The same lettering as AddSubRoom: the first of A to Z not yet used under this
            // building, floor and room code.
            var existsRoomInfos = await this.Query(r => r.BuildingCode == targetRoomInfo.BuildingCode && r.LayerCode == targetRoomInfo.LayerCode && r.RoomCode == targetRoomInfo.RoomCode);   //查询当前房间的所有信息
            var subRoomCodes = new List<string> { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };
            foreach (var r in existsRoomInfos)
            {
                
                if (r.SubRoomCode.IsNotNullOrEmpty())
                {
                    subRoomCodes.Remove(r.SubRoomCode);
                }
            }

            if (subRoomCodes.Count == 0)
            {
                return Fail<RoomInfo>(L.Text["套房号已超出范围"], targetRoomInfo);
            }

            targetRoomInfo.SubRoomCode = subRoomCodes.First();
        }
        else
        {
            //重新获取一个门锁号
            targetRoomInfo.SubRoomCode = string.Empty;
            // The first free sequence number is used. If every number is taken, 0 comes back and
            // the room code ends in "00".
            var maxLayerSN = await ReadMaxLayerSN(targetRoomInfo.BuildingCode, targetRoomInfo.LayerCode);
            targetRoomInfo.LayerSN = maxLayerSN.Data;
            var Ln = targetRoomInfo.LayerCode.ToInt() + targetRoomInfo.LayerSN.PadLeft(2, '0');
            // For floor "003" and sequence number 7 the pieces give "307", padded to "00307".
            targetRoomInfo.RoomCode = Ln.PadLeft(5, '0');
        }

        //添加
        var result = await AddRoomCore(targetRoomInfo);
        if (!result)
        {
            return result;
        }

        return Success(targetRoomInfo, L.Text["复制房间成功"]);
    }

    /// <summary>
    /// 复制指定楼层的异步方法。
    /// </summary>
    /// <param name="copyLayerDto">包含源楼层和目标楼层信息的拷贝对象。</param>
    /// <returns>返回复制结果。</returns>
    public async Task<ResultDto> CopyLayer(CopyLayerDto copyLayerDto)
    {
        // Copies every room of a source floor to a target floor, possibly in another building.
        // Each copy keeps its sequence number and sub-room code, while its name, room code and
        // lock numbers are rebuilt for the target.
        if (copyLayerDto.SourceBuilding.IsNull() || copyLayerDto.SourceBuildingLayer.IsNull())
        {
            return Fail(L.Text["请选择源楼栋和楼层"]);
        }

        if (copyLayerDto.TargetBuilding.IsNull() || copyLayerDto.TargetBuildingLayer.IsNull())
        {
            return Fail(L.Text["请确定目标楼栋楼层"]);
        }

        // Copying a floor onto itself is refused, because every copy would duplicate its source.
        if (copyLayerDto.SourceBuilding.BuildingCode == copyLayerDto.TargetBuilding.BuildingCode && copyLayerDto.SourceBuildingLayer.LayerCode == copyLayerDto.TargetBuildingLayer.LayerCode)
        {
            return Fail(L.Text["源和目标不能相同"]);
        }

        //读取源房间信息
        var sourceList = await Query(r => r.BuildingCode == copyLayerDto.SourceBuilding.BuildingCode && r.LayerCode == copyLayerDto.SourceBuildingLayer.LayerCode);
        if (sourceList.Count == 0)
        {
            return Fail(L.Text["楼层{0}没有房间", copyLayerDto.SourceBuildingLayer.LayerName]);
        }

        int addCount = 0;
        // No step inside the loop rolls back. Duplicates are skipped, and the transaction is
        // committed after the loop whatever the number added.
        using var tran = UnitOfWorkManage.BeginTran(useTran: true);      //开启事务
        foreach (var r in sourceList)
        {
            // A new object is built for each source room, so ids and occupancy data are never
            // carried over.
            var targetRoomInfo = new RoomInfo
            {
                BuildingCode = copyLayerDto.TargetBuilding.BuildingCode,
                LayerCode = copyLayerDto.TargetBuildingLayer.LayerCode,
                SubRoomCode = r.SubRoomCode,
                LayerSN = r.LayerSN,
            };

            // The name uses the target building's prefix. Source room 5 on floor "002", copied to
            // target floor "004" with prefix "B", becomes "B405".
            var Ln = copyLayerDto.TargetBuildingLayer.LayerCode.ToInt() + targetRoomInfo.LayerSN.PadLeft(2, '0');
            targetRoomInfo.RoomName = copyLayerDto.TargetBuilding.BuildingReplaceNo + Ln + targetRoomInfo.SubRoomCode;
            targetRoomInfo.RoomCode = _commonServices.GetRoomCodeByRoomName(targetRoomInfo.RoomName).PadLeft(5, '0');
            targetRoomInfo.LockNo = _commonServices.GenLockNo(targetRoomInfo.BuildingCode, targetRoomInfo.LayerCode, targetRoomInfo.RoomCode, targetRoomInfo.SubRoomCode);
            targetRoomInfo.SecondLockNo = targetRoomInfo.LockNo;

            targetRoomInfo.RoomTypeId = r.RoomTypeId;
            // The copy starts as vacant clean with no cards issued and no check-in type, whatever
            // the state of the source room.
            targetRoomInfo.CurrCardCount = 0;
            targetRoomInfo.MaxCardCount = r.MaxCardCount;
            targetRoomInfo.LockType = r.LockType;
            targetRoomInfo.Area1 = r.Area1;
            targetRoomInfo.Area2 = r.Area2;
            targetRoomInfo.Area4 = r.Area4;
            targetRoomInfo.IsGate = r.IsGate;
            targetRoomInfo.IsChanelMode = r.IsChanelMode;
            targetRoomInfo.RoomPrice = r.RoomPrice;
            targetRoomInfo.BuildingReplaceNo = copyLayerDto.TargetBuilding.BuildingReplaceNo;
            targetRoomInfo.StatusCode = 0;
            targetRoomInfo.CheckInTypeCode = null;
            targetRoomInfo.InUsed = false;
            targetRoomInfo.Remark = r.Remark;
            targetRoomInfo.CreateUser = _commonServices.GetUserId();
            targetRoomInfo.CreateTime = DateTime.Now;

            //判断是否存在
            if (!await Any(r => r.BuildingCode == targetRoomInfo.BuildingCode && r.LayerCode == targetRoomInfo.LayerCode && r.RoomCode == targetRoomInfo.RoomCode && r.SubRoomCode == targetRoomInfo.SubRoomCode || r.RoomName == targetRoomInfo.RoomName))
            {
                // A copy whose four codes or name already exist is skipped. Only successful
                // inserts are counted in the returned total.
                if(await Add(targetRoomInfo) > 0)
                    addCount++;
            }
        }

        tran.CommitTran(useTran: true);
        return Success(addCount.ToString(), L.Text["操作成功,共增加{0}个房间", addCount]);
    }

    /// <summary>
    /// Common insert path for AddSubRoom and CopyRoom. It validates codes, looks up the building,
    /// rebuilds the room name from the building's stored prefix, rejects duplicates, clears all
    /// occupancy fields, assigns lock numbers and inserts.
    /// </summary>
    private async Task<ResultDto<RoomInfo>> AddRoomCore(RoomInfo targetRoomInfo)
    {
        // The room code must convert to a value from 1 to 3000000.
        var lockCode = targetRoomInfo.RoomCode.ToInt();
        if (lockCode <= 0 || lockCode > 3000000)
            return Fail<RoomInfo>(L.Text["锁号在1-999999之间"], targetRoomInfo);

        if (targetRoomInfo.SubRoomCode.IsNotNullOrEmpty())
        {
            // Only the first character of the sub-room code is checked. Anything above 'Z' fails,
            // and a letter from 'A' upward is allowed only when RoomCode is at most five
            // characters.
            if (targetRoomInfo.SubRoomCode[0] > 'Z' || (targetRoomInfo.SubRoomCode[0] >= 'A' && targetRoomInfo.RoomCode.Length > 5))
                return Fail<RoomInfo>(L.Text["值({0})超出范围", targetRoomInfo.SubRoomCode], targetRoomInfo);
        }

        var _buildingServices = App.GetRequiredService<IBuildingServices>();
        // The room name below uses the prefix stored on the building, not the prefix carried on
        // the room object.
        var building = await _buildingServices.Single(b => b.BuildingCode == targetRoomInfo.BuildingCode);
        if (building == null)
        {
            return Fail<RoomInfo>(L.Text["楼栋不存在"], targetRoomInfo);
        }

        // Floor "003" with sequence number 7 gives "307". With building prefix "A" and sub-room
        // "B", the name becomes "A307B".
        var Ln = targetRoomInfo.LayerCode.ToInt() + targetRoomInfo.LayerSN.PadLeft(2, '0');
        targetRoomInfo.RoomName = building.BuildingReplaceNo + Ln + targetRoomInfo.SubRoomCode;
        // As in Create, the condition reads as "all four codes match, or the name matches".
        if (await Any(r => r.BuildingCode == targetRoomInfo.BuildingCode && r.LayerCode == targetRoomInfo.LayerCode && r.RoomCode == targetRoomInfo.RoomCode && r.SubRoomCode == targetRoomInfo.SubRoomCode || r.RoomName == targetRoomInfo.RoomName))
        {
            return Fail<RoomInfo>(L.Text["房号{0}或者门锁号重复", targetRoomInfo.RoomName], targetRoomInfo);
        }

        // The lock type follows the sub-room code, the same rule Valid applies.
        if (targetRoomInfo.SubRoomCode.IsNotNullOrEmpty())
        {
            targetRoomInfo.LockType = 2;      //子锁
        }
        else
        {
            targetRoomInfo.LockType = 1;
        }

        // The template may be a live or occupied room, so every status, date, bill and card field
        // is reset. The new row then starts vacant clean.
        targetRoomInfo.StatusCode = 0;
        targetRoomInfo.CurrCardCount = 0;
        targetRoomInfo.CheckInDate = null;
        targetRoomInfo.CheckOutDate = null;
        targetRoomInfo.LastCheckOutDate = null;
        targetRoomInfo.UsersList = null;
        targetRoomInfo.CheckInTypeCode = null;
        targetRoomInfo.CalcPriceType = null;
        targetRoomInfo.BillNo = null;
        targetRoomInfo.StartCleanDate = null;
        targetRoomInfo.StartOpenedDate = null;
        targetRoomInfo.StartRepairDate = null;
        targetRoomInfo.PlanCheckInDate = null;
        targetRoomInfo.PlanCheckOutDate = null;
        targetRoomInfo.PlanMakeCardCount = null;
        targetRoomInfo.InUsed = false;

        //锁号 = 楼栋号(5位) + 楼层号(3位) + 房号(5位) + 子房号（1位）
        var lockNo = _commonServices.GenLockNo(targetRoomInfo.BuildingCode, targetRoomInfo.LayerCode, targetRoomInfo.RoomCode, targetRoomInfo.SubRoomCode);
        // Both lock-number fields are set from the same generated value.
        targetRoomInfo.LockNo = lockNo;
        targetRoomInfo.SecondLockNo = lockNo;

        var insertRtn = await Add(targetRoomInfo);
        if (insertRtn <= 0)
        {
            return Fail<RoomInfo>(L.Text["操作失败"], targetRoomInfo);
        }

        // The new key replaces the template's Id, so callers of AddSubRoom and CopyRoom get the
        // inserted row.
        targetRoomInfo.Id = insertRtn;
        return Success(targetRoomInfo, L.Text["新增成功"]);

    }

    /// <summary>
    /// 根据退房请求对象的属性，更新对应的房间状态。
    /// </summary>
    /// <param name="updateRoomStatusToCheckOutDto">包含要更新房间状态的DTO对象。</param>
    /// <returns>指示房间状态更新的结果。</returns>
    public async Task<bool> UpdateRoomStatusToCheckOut(UpdateRoomStatusToCheckOutDto updateRoomStatusToCheckOutDto)
    {
        // Checks out a room by its building, floor, room and sub-room codes, narrowed by bill
        // number when one is given. A room that is not found counts as success, and true is
        // returned.
        var query = Db.Queryable<RoomInfo>().Where(r => r.BuildingCode == updateRoomStatusToCheckOutDto.BuildingCode && r.LayerCode == updateRoomStatusToCheckOutDto.LayerCode && r.RoomCode == updateRoomStatusToCheckOutDto.RoomCode && r.SubRoomCode == updateRoomStatusToCheckOutDto.SubRoomCode);
        if (updateRoomStatusToCheckOutDto.BillNo.IsNotNullOrEmpty())
        {
            query = query.Where(r=>r.BillNo == updateRoomStatusToCheckOutDto.BillNo);
        }

        // SingleAsync gives null when no row matches, which leads to the true result below.
        var roomInfo = await query.SingleAsync();
        if (roomInfo != null)
        {
            // A planned order only clears the planned card count and dates. The room's status and
            // occupancy stay as they are.
            if (updateRoomStatusToCheckOutDto.IsPlanOrder.GetValueOrDefault())        //是否计划任务
            {
                roomInfo.PlanMakeCardCount = 0;           //制卡数量(计划任务)
                roomInfo.PlanCheckInDate = null;          //预入住时间(计划任务)
                roomInfo.PlanCheckOutDate = null;         //预离开时间
            }
            else
            {
                // A delay of 0 sends the room straight to vacant clean (0). Any other value,
                // including an unset one, gives vacant dirty (3), which AutoSwichVacantClean later
                // turns into 0.
                roomInfo.StatusCode = (byte)(_systemConfig.System_DelayTimeToEmpty == 0 ? 0 : 3);      //根据设置，开启延时功能则立即进入卫生间状态，否则直接进入空房状态
                roomInfo.CurrCardCount = 0;       //当前门锁所制作的卡数,系统会自动更新该字段
                roomInfo.CheckInDate = null;
                roomInfo.CheckOutDate = null;
                // The checkout time also starts the cleaning period and is the base time for the
                // automatic switch to clean.
                roomInfo.LastCheckOutDate = DateTime.Now;
                roomInfo.StartCleanDate = roomInfo.LastCheckOutDate;                //开始卫生间时间
                roomInfo.UsersList = null;
                roomInfo.CheckInTypeCode = null;
                roomInfo.CalcPriceType = null;
                roomInfo.BillNo = null;
            }

            roomInfo.UpdateUser = _commonServices.GetUserId();
            roomInfo.UpdateTime = DateTime.Now;
            if (!await Update(roomInfo))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 获取房间状态数据的异步方法。
    /// </summary>
    /// <param name="getRoomStatusDto">包含要获取房间状态的参数的对象。</param>
    /// <returns>返回一个表示操作结果和房间状态数据的结果对象。</returns>
    public async Task<ResultDto<List<RoomStatusDto>>> GetRoomStatusData(GetRoomStatusDto getRoomStatusDto)
    {
        // Both status queries pass the system configuration to the repository together with the
        // caller's filter.
        var list = await _roomInfoRepository.GetRoomStatusData(getRoomStatusDto, _systemConfig);
        return Success(list);
    }


    /// <summary>
    /// 分页获取房间状态数据的异步方法。
    /// </summary>
    /// <param name="queryDto">包含查询条件和分页参数的对象。</param>
    /// <returns>返回一个表示操作结果和房间状态数据的结果对象。</returns>
    public async Task<ResultDto<RoomStatusPagerDto>> GetRoomStatusDataPager(QueryDto<RoomStatusQueryModel> queryDto)
    {
        var list = await _roomInfoRepository.GetRoomStatusDataPager(queryDto.QueryModel, queryDto.PaginationModel, _systemConfig);
        return Success(list);
    }

    /// <summary>
    /// Sets a room under repair. Only status 1 is refused, so a room that is already under repair
    /// or dirty can be set again.
    /// </summary>
    public async Task<ResultDto<bool>> ChangeToMaintaining(string roomName)
    {
        var roomInfo = await this.Single(r => r.RoomName == roomName);
        if (roomInfo == null)
        {
            return Fail(L.Text["房间不存在"], false);
        }

        if (roomInfo.StatusCode == 1)
        {
            return Fail(L.Text["当前房间处入住状态,不能修改房态"], false);
        }

        Tracking(roomInfo);
        roomInfo.StatusCode = 2;    //在维中
        // Only one of the three start dates is kept at a time. Here it is the repair start.
        roomInfo.StartCleanDate = null;
        roomInfo.StartOpenedDate = null;
        roomInfo.StartRepairDate = DateTime.Now;          //开始维中时间

        roomInfo.UpdateUser = _commonServices.GetUserId();
        roomInfo.UpdateTime = DateTime.Now;
        var result = await Update(roomInfo);
        if (!result)
        {
            return Fail(L.Text["修改房态失败"], false);
        }

        return Success(true);
    }

    /// <summary>
    /// 将指定房间状态更改为“空房待清”。
    /// </summary>
    /// <param name="roomName">要更改状态的房间名称。</param>
    /// <returns>返回更改状态操作的结果，包括是否成功和相关信息。</returns>
    public async Task<ResultDto<bool>> ChangeToVacantDirty(string roomName)
    {
        // Marks a room vacant dirty and starts its cleaning clock. Like the other manual changes,
        // it refuses only status 1.
        var roomInfo = await this.Single(r => r.RoomName == roomName);
        if (roomInfo == null)
        {
            return Fail(L.Text["房间不存在"], false);
        }

        if (roomInfo.StatusCode == 1)
        {
            return Fail(L.Text["当前房间处入住状态,不能修改房态"], false);
        }

        Tracking(roomInfo);
        roomInfo.StatusCode = 3;    //空房待清
        roomInfo.StartRepairDate = null;
        roomInfo.StartOpenedDate = null;
        roomInfo.StartCleanDate = DateTime.Now;           //开始卫生间时间

        roomInfo.UpdateUser = _commonServices.GetUserId();
        roomInfo.UpdateTime = DateTime.Now;
        var result = await Update(roomInfo);
        if (!result)
        {
            return Fail(L.Text["修改房态失败"], false);
        }

        return Success(true);

    }

    /// <summary>
    /// 将指定房间状态更改为“空房净房”，即该房间已打扫完毕可以使用。
    /// </summary>
    /// <param name="roomName">要更改状态的房间名称。</param>
    /// <returns>返回更改状态操作的结果，包括是否成功和相关信息。</returns>
    public async Task<ResultDto<bool>> ChangeToVacantClean(string roomName)
    {
        // Marks a room vacant clean, resets its card count and records when it became available.
        // Status 1 is refused.
        var roomInfo = await this.Single(r => r.RoomName == roomName);
        if (roomInfo == null)
        {
            return Fail(L.Text["房间不存在"], false);
        }

        if (roomInfo.StatusCode == 1)
        {
            return Fail(L.Text["当前房间处入住状态,不能修改房态"], false);
        }

        Tracking(roomInfo);
        roomInfo.StatusCode = 0;    //空房净房
        roomInfo.CurrCardCount = 0;
        roomInfo.StartRepairDate = null;
        roomInfo.StartCleanDate = null;
        roomInfo.StartOpenedDate = DateTime.Now;          //可以使用时间

        roomInfo.UpdateUser = _commonServices.GetUserId();
        roomInfo.UpdateTime = DateTime.Now;
        var result = await Update(roomInfo);
        if (!result)
        {
            return Fail(L.Text["修改房态失败"], false);
        }

        return Success(true);
    }

    /// <summary>
    /// 处理不可用房态的异步方法。
    /// </summary>
    /// <param name="roomName">房间名称，用于标识要处理的房间。</param>
    /// <returns>返回处理结果，指示是否成功。</returns>
    public async Task<ResultDto<bool>> ProcessBadRoomStatus(string roomName)
    {
        // Forces any room, whatever its status including 1, back to vacant clean, and clears all
        // occupancy and billing fields in one update.
        var roomInfo = await this.Single(r => r.RoomName == roomName);
        if (roomInfo == null)
        {
            return Fail(L.Text["房间不存在"], false);
        }

        Tracking(roomInfo);
        roomInfo.StatusCode = 0;       //空房净房
        roomInfo.CurrCardCount = 0;
        roomInfo.CheckInDate = null;
        roomInfo.CheckOutDate = null;
        // The checkout time is set to now even though the room goes straight to status 0. Status 0
        // rooms are not selected by the automatic switch.
        roomInfo.LastCheckOutDate = DateTime.Now;
        roomInfo.UsersList = null;
        roomInfo.CheckInTypeCode = null;
        roomInfo.CalcPriceType = null;
        roomInfo.BillNo = null;

        roomInfo.StartCleanDate = null;
        roomInfo.StartOpenedDate = DateTime.Now;          //可以使用时间
        roomInfo.StartRepairDate = null;

        roomInfo.UpdateUser = _commonServices.GetUserId();
        roomInfo.UpdateTime = DateTime.Now;
        var result = await Update(roomInfo);
        if (!result)
        {
            return Fail(L.Text["修改房态失败"], false);
        }

        return Success(true);

    }

    /// <summary>
    /// 自动切换已经过了延时时间的空房状态为空房净房状态。
    /// </summary>
    /// <returns>异步操作结果。</returns>
    public async Task AutoSwichVacantClean()
    {
        // Only vacant dirty rooms with a recorded checkout time are candidates for the automatic
        // switch.
        var list = await Query(r => r.StatusCode == 3 && r.LastCheckOutDate != null);
        if (list.Count == 0)
        {
            return;
        }

        foreach (var roomInfo in list)
        {
            // A room switches once the configured number of minutes has passed since checkout.
            // With checkout at 10:00 and a delay of 30, it switches on any run at or after 10:30.
            // If no delay is configured, no room switches.
            if (roomInfo.LastCheckOutDate.HasValue && _systemConfig.System_DelayTimeToEmpty != null && DateTime.Now >= roomInfo.LastCheckOutDate.Value.AddMinutes(_systemConfig.System_DelayTimeToEmpty.Value))
            {
                Tracking(roomInfo);
                roomInfo.StatusCode = 0;       //空房净房
                roomInfo.StartRepairDate = null;
                roomInfo.StartCleanDate = null;
                roomInfo.StartOpenedDate = DateTime.Now;          //可以使用时间
                // Clearing the checkout time removes the room from the next run's candidate query.
                roomInfo.LastCheckOutDate = null;
                roomInfo.BillNo = null;
                roomInfo.CurrCardCount = 0;
                roomInfo.CheckInDate = null;
                roomInfo.CheckOutDate = null;
                roomInfo.CheckInTypeCode = null;
                roomInfo.CalcPriceType = null;

                roomInfo.UpdateUser = _commonServices.GetUserId();
                roomInfo.UpdateTime = DateTime.Now;
                // Each room is saved separately, outside any transaction, and the result of each
                // update is not checked.
                await Update(roomInfo);

            }
        }
    }
}
