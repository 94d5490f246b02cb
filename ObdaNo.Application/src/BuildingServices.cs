/*
 * Manages building records on top of the generic base service. Create, Update and Delete check
 * operator permission for the building menu. Create and Update also validate the fields. Each
 * write is saved, then written to the audit log where one is kept, and then announced by sending
 * "OnEntityChanged" with "Building" to every SignalR client. The two narrow updaters,
 * UpdateBuildingReplaceNo and UpdateIsMakeInstallCard, change one field each and skip both the
 * permission check and validation. The read methods wrap the base query results in Success without
 * any checks.
 */
using ObdaNo.Application.Contracts;
using ObdaNo.Application.SignalRs.Server;
using ObdaNo.Domain.Model.Dtos.Buildings;
using ObdaNo.Domain.Model.Dtos.Customers;
using ObdaNo.Domain.Model.Entities;
using Furion.Localization;
using Furion.UnifyResult;
using Infrastructure.Shared.Extensions;
using Microsoft.AspNetCore.SignalR;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Application;

/// <summary>
/// 楼栋信息服务
/// </summary>
public class BuildingServices : BaseServices<Building>, IBuildingServices
{
    /// <summary>
    /// The room service is used only by Delete, to refuse removing a building that rooms still
    /// refer to by its code.
    /// </summary>
    private IRoomInfoServices _roomInfoServices;
    private ISysOperatorPowerServices _sysOperatorPowerServices;
    private ISysLogServices _sysLogServices;
    /// <summary>
    /// The hub context pushes change notices to clients, and this happens only after a successful
    /// save.
    /// </summary>
    private IHubContext<ServerHub> _hubContext;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="buildingRepository">楼栋信息仓储接口</param>
    /// <param name="roomInfoServices">客房信息服务接口</param>
    /// <param name="hubContext">服务端SignalR接口</param>
    public BuildingServices(IBuildingRepository buildingRepository
                            , IRoomInfoServices roomInfoServices
                            , ISysOperatorPowerServices sysOperatorPowerServices
                            , ISysLogServices sysLogServices
                            , IHubContext<ServerHub> hubContext)
                            : base(buildingRepository)
    {
        _roomInfoServices = roomInfoServices;
        _sysOperatorPowerServices = sysOperatorPowerServices;
        _sysLogServices = sysLogServices;
        _hubContext = hubContext;
    }

    /// <summary>
    /// 同步数据
    /// </summary>
    /// <param name="pageIndex"></param>
    /// <param name="pageSize"></param>
    /// <returns></returns>
    public async Task<ResultDto<PageModel<Building>>> SyncData(int pageIndex, int pageSize = 500)
    {
        //分页获取楼栋信息
        PageModel<Building> data = await QueryPage(null, pageIndex, pageSize, "Id");
        // Pages through every building with no filter, ordered by "Id", 500 rows per page unless
        // the caller says otherwise.
        return Success(data);
    }

    /// <summary>
    /// 获取所有楼栋信息
    /// </summary>
    /// <returns></returns>
    public async Task<ResultDto<List<Building>>> ReadAll()
    {
        List<Building> data = await Query();
        return Success(data);
    }

    /// <summary>
    /// 获取楼栋信息
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public async Task<ResultDto<Building>> Read(int id)
    {
        Building data = await QueryById(id);
        return Success(data);
    }

    /// <summary>
    /// 获取最大楼栋信息
    /// </summary>
    /// <returns></returns>
    public async Task<ResultDto<Building>> ReadMax()
    {
        // The base QueryMax picks the record by the highest BuildingCode.
        Building data = await QueryMax(b => b.BuildingCode);
        return Success(data);
    }

    /// <summary>
    /// 验证参数
    /// </summary>
    /// <param name="building"></param>
    /// <returns></returns>
    private async Task<ResultDto<int>> Valid(Building building)
    {
        //验证权限
        ResultDto resultDto = await _sysOperatorPowerServices.CheckPower((int)PermMenuEnums.MenuBuilding);
        // The permission check runs before any field check, so a caller without rights gets the
        // permission errors even if the input is also invalid.
        if (!resultDto.Succeeded) return Fail<int>(resultDto.Errors);

        //楼栋
        if (building is null || !building.BuildingCode.IsNotNullOrEmpty())
            return Fail<int>(L.Text["楼栋号不能为空"]);

        //楼栋名称
        if (building is null || !building.BuildingName.IsNotNullOrEmpty())
            return Fail<int>(L.Text["楼栋名称不能为空"]);

        //楼层数量
        if (building is null || building.LayQuantity is null)
            return Fail<int>(L.Text["楼层数量不能为空"]);

        //楼栋范围1到254
        if (building.BuildingCode.ToInt() is <= 0 or > 254)
            return Fail<int>(L.Text["值({0})超出范围", building.BuildingCode]);

        //楼层数量范围1到254
        if (building.LayQuantity is short and (<= 0 or > 254))
            return Fail<int>(L.Text["值({0})超出范围", building.LayQuantity]);
        // Only input that passed every check reaches this line. BuildingCode must convert with
        // ToInt to a value from 1 to 254, and LayQuantity must be in that same range. For example,
        // code "12" with 3 floors passes, while "0" or "300" fails with that value in the message.
        // The Id returned is the incoming one, which is 0 for a new record, and callers only look
        // at Succeeded.
        return Success(building.Id);
    }

    /// <summary>
    /// 新增楼栋信息
    /// </summary>
    /// <param name="building"></param>
    /// <returns></returns>
    public async Task<ResultDto<int>> Create(Building building)
    {
        //验证参数
        ResultDto<int> validResultDto = await Valid(building);
        // The validation failure is returned unchanged, so its localized message reaches the
        // caller as is.
        if (!validResultDto.Succeeded) return validResultDto;

        //根据楼栋号，判断楼栋号是否唯一
        if (await Any(r => r.BuildingCode == building.BuildingCode))
            return Fail<int>(L.Text["楼栋号已存在"]);

        //已有楼栋信息
        var codes = await Query();
        //如果没有楼栋信息，则设置默认值
        if (codes.Count == 0)
        {
            // The very first building always gets the alias "8".
            building.BuildingReplaceNo = "8";
        }
        else
        {
            // The alias comes from how many buildings are already stored, not from the code: with
            // three stored, the new one gets ToLetters(3). All buildings are loaded here just to
            // count them.
            building.BuildingReplaceNo = ExtendNumber.ToLetters(codes.Count);
        }

        //写入數據庫
        var id = await Add(building);
        // Add returns the new key, and a non-positive key counts as failure, so nothing is logged
        // or broadcast.
        if (id <= 0) return Fail<int>(L.Text["新增楼栋信息失败"]);
        // The key is copied back before auditing so that the log entry holds the stored Id.
        building.Id = id;

        await _sysLogServices.AuditAdd<Building>(nameof(BuildingServices), building, nameof(Create));

        //发送信号给所有客户端
        await _hubContext.Clients.All.SendAsync("OnEntityChanged", nameof(Building));
        return Success(id);
    }

    /// <summary>
    /// 更新楼栋信息
    /// </summary>
    /// <param name="building"></param>
    /// <returns></returns>
    public async Task<ResultDto<int>> Update(Building building)
    {
        //验证参数
        ResultDto<int> validResultDto = await Valid(building);
        if (!validResultDto.Succeeded) return validResultDto;

        //根据楼栋号，判断楼栋号是否存在
        Building? dbBuilding = await Single(b => b.BuildingCode == building.BuildingCode);
        // The code must already exist, so Update cannot move a building to an unused code; that
        // attempt fails as "does not exist".
        if (dbBuilding is null) return Fail<int>(L.Text["楼栋号不存在"]);

        //根据楼栋号，判断楼栋号是否唯一
        if (await Any(r => r.Id != building.Id && r.BuildingCode == building.BuildingCode))
            return Fail<int>(L.Text["楼栋号已存在"]);

        //写入數據庫
        if (!await base.Update(building)) return Fail<int>(L.Text["更新楼栋信息失败"]);

        // The record found by code serves as the before state and the incoming building as the
        // after state.
        await _sysLogServices.AuditUpdate<Building>(nameof(BuildingServices), dbBuilding, building, nameof(Update));
        //发送信号给所有客户端
        await _hubContext.Clients.All.SendAsync("OnEntityChanged", nameof(Building));
        return Success(building.Id);
    }

    /// <summary>
    /// 更新楼栋别名
    /// </summary>
    /// <param name="building"></param>
    /// <returns></returns>
    public async Task<ResultDto<int>> UpdateBuildingReplaceNo(Building building)
    {
        //根据楼栋号，判断楼栋号是否存在
        Building? dbBuilding = await Single(b => b.Id == building.Id || b.BuildingCode == building.BuildingCode);
        // A match on either Id or code is accepted. If the alias is unchanged, the method returns
        // success without saving, logging or broadcasting.
        if (dbBuilding is null) return Fail<int>(L.Text["楼栋号不存在"]);

        //如果楼栋别名一样，则返回
        if (dbBuilding.BuildingReplaceNo == building.BuildingReplaceNo)
            return Success(dbBuilding.Id);

        //开始更改
        Tracking(dbBuilding);
        // Only the alias and UpdateTime are copied onto the tracked stored record, so any other
        // fields of the incoming building are ignored.
        dbBuilding.BuildingReplaceNo = building.BuildingReplaceNo;
        dbBuilding.UpdateTime = DateTime.Now;

        //写入數據庫
        if (!await base.Update(dbBuilding)) return Fail<int>(L.Text["更新楼栋别名失败"]);

        // The audit and broadcast run only when the alias actually changed and the save succeeded.
        await _sysLogServices.AuditUpdate<Building>(nameof(BuildingServices), dbBuilding, building, nameof(UpdateBuildingReplaceNo));
        //发送信号给所有客户端
        await _hubContext.Clients.All.SendAsync("OnEntityChanged", nameof(Building));
        return Success(dbBuilding.Id);
    }

    /// <summary>
    /// 更新制卡状态
    /// </summary>
    /// <param name="buildingDto"></param>
    /// <returns></returns>
    public async Task<ResultDto<int>> UpdateIsMakeInstallCard(BuildingDto buildingDto)
    {
        //根据楼栋号，判断楼栋号是否存在
        Building? dbBuilding = await Single(b => b.BuildingCode == buildingDto.BuildingCode);
        // The building is found by the DTO's code alone. This path writes no audit log.
        if (dbBuilding is null) return Fail<int>(L.Text["楼栋号不存在"]);

        //开始更改
        Tracking(dbBuilding);
        // Only the install-card flag and UpdateTime change, and the rest of the stored record is
        // left as it is.
        dbBuilding.IsMakeInstallCard = buildingDto.IsMakeInstallCard;
        dbBuilding.UpdateTime = DateTime.Now;

        //写入數據庫
        if (!await base.Update(dbBuilding)) return Fail<int>(L.Text["更新楼栋信息失败"]);

        //发送信号给所有客户端
        await _hubContext.Clients.All.SendAsync("OnEntityChanged", nameof(Building));
        return Success(dbBuilding.Id);
    }

    /// <summary>
    /// 删除楼栋信息
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public async Task<ResultDto<bool>> Delete(int id)
    {
        //验证权限
        ResultDto resultDto = await _sysOperatorPowerServices.CheckPower((int)PermMenuEnums.MenuBuilding);
        // Permission is checked before the record is even looked up.
        if (!resultDto.Succeeded) return Fail<bool>(resultDto.Errors);

        //根据Id获取记录
        var dbBuilding = (await Read(id)).Data;
        // Read wraps QueryById, so a missing record shows up here as null Data.
        if (dbBuilding is null) return Fail<bool>(L.Text["记录不存在,删除失败"]);

        //根据楼栋号查询客房记录
        var rooms = (await _roomInfoServices.ReadByBuildingCode(dbBuilding.BuildingCode)).Data;
        // A null room list counts as no rooms, and deletion goes ahead.
        if (rooms?.Count > 0) return Fail<bool>(L.Text["客房信息表正在使用此数据，不能删除！"]);

        //写入數據庫
        if (!await base.Delete(dbBuilding)) return Fail<bool>(L.Text["删除楼栋信息失败"]);

        // The deleted record is passed to the audit log as the last known state of the building.
        await _sysLogServices.AuditDelete<Building>(nameof(BuildingServices), dbBuilding, nameof(Delete));
        //发送信号给所有客户端
        await _hubContext.Clients.All.SendAsync("OnEntityChanged", nameof(Building));

        return Success(true);
    }
}
