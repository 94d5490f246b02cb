/*
 * Manages the floor records of buildings on top of a generic base service over the floor
 * repository: paging, listing, reading, creating, updating, toggling a card flag and deleting.
 * Floor lists come from the stored floor table, or are built on the fly from a building's floor
 * count or from the floor codes found in room records. Create, Update and Delete first check the
 * operator's permission for the floor module. Create and Update also validate codes to the range
 * 1–254 and reject a duplicate building/floor pair. All three write an audit entry only after the
 * store call succeeds, while UpdateIsMakeInstallCard skips permission, validation and auditing.
 */
using Application;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model;
using ObdaNo.Domain.Model.Dtos.BuildingLayers;
using ObdaNo.Domain.Model.Dtos.Buildings;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using Furion.DynamicApiController;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using System.Linq.Expressions;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Application;

/// <summary>
///     楼层信息服务
/// </summary>
public class BuildingLayerServices : BaseServices<BuildingLayer>, IBuildingLayerServices
{
    /// <summary>
    /// Used both to derive floor lists from rooms and to block deleting a floor that rooms still
    /// reference.
    /// </summary>
    private readonly IRoomInfoServices _roomInfoServices;
    /// <summary>
    /// Its UseFloorTable flag decides whether GetAllLayerList reads stored rows or builds floors
    /// from the building's floor count.
    /// </summary>
    private readonly SystemConfig _systemConfig;
    private readonly ISysOperatorPowerServices _sysOperatorPowerServices;
    private readonly ISysLogServices _sysLogServices;

    public BuildingLayerServices(IBuildingLayerRepository buildingLayerRepository, IRoomInfoServices roomInfoServices,
        SystemConfig systemConfig, ISysOperatorPowerServices sysOperatorPowerServices,
        ISysLogServices sysLogServices)
        : base(buildingLayerRepository)
    {
        this._roomInfoServices = roomInfoServices;
        this._systemConfig = systemConfig;
        this._sysOperatorPowerServices = sysOperatorPowerServices;
        this._sysLogServices = sysLogServices;
    }

    /// <summary>
    ///     同步数据
    /// </summary>
    /// <param name="pageIndex"></param>
    /// <param name="pageSize"></param>
    /// <returns></returns>
    public async Task<ResultDto<PageModel<BuildingLayer>>> SyncData(int pageIndex, int pageSize = 500)
    {
        // Pages through every floor record with no filter; pageSize defaults to 500.
        PageModel<BuildingLayer> pageInfo = await QueryPage(null, pageIndex, pageSize, "Id");
        return Success(pageInfo);
    }

    public async Task<ResultDto<List<BuildingLayer>>> ReadAll()
    {
        List<BuildingLayer> list = await Query();
        return Success(list);
    }

    /// <summary>
    ///     获取该楼栋的楼层列表
    /// </summary>
    /// <param name="building"></param>
    /// <returns></returns>
    public async Task<ResultDto<List<BuildingLayer>>> GetAllLayerList(Building building)
    {
        List<BuildingLayer> list = new List<BuildingLayer>();

        // In this branch the building argument is ignored and every stored floor of all buildings
        // is returned.
        if (_systemConfig.UseFloorTable == true)
        {
            list = await Query();
            list = list.Select(buildingLayer =>
            {
                // A blank name falls back to the code so each entry has a display label; this
                // changes the entity objects returned by Query.
                if (buildingLayer.LayerName.IsNullOrEmpty()) { buildingLayer.LayerName = buildingLayer.LayerCode; }
                return buildingLayer;
            }).ToList();
            return Success(list);
        }

        // Reached only when the floor table is not used; a null building yields an empty list.
        if (building == null) { return Success(list); }

        // Floors are numbered 1 to LayQuantity, padded to three characters, e.g. LayQuantity 3
        // gives "001", "002", "003" with Id equal to the number; a count of zero or less gives an
        // empty list.
        for (int i = 1; i <= building.LayQuantity; i++)
        {
            list.Add(new BuildingLayer()
            {
                Id = i,
                LayerCode = i.PadLeft(3, '0'),
                LayerName = i.PadLeft(3, '0'),
            });
        }

        return Success(list);
    }

    /// <summary>
    ///     查询指定楼栋的楼层列表
    /// </summary>
    /// <param name="building"></param>
    /// <returns></returns>
    public async Task<ResultDto<List<BuildingLayer>>> GetLayerList(BuildingDto building)
    {
        List<BuildingLayer> list = new List<BuildingLayer>();
        if (building == null)
        {
            return Success(list);
        }

        // ShowAll lists every floor by count, whether or not any room exists on it.
        if (building.ShowAll)
        {
            for (int i = 1; i <= building.LayQuantity; i++)
            {
                list.Add(new BuildingLayer()
                {
                    Id = i,
                    LayerCode = i.PadLeft(3, '0'),
                    LayerName = i.PadLeft(3, '0'),
                });
            }
            return Success(list);
        }

        // Otherwise only floors that have at least one room in this building appear, one entry per
        // distinct room LayerCode.
        List<IGrouping<string, RoomInfo>> roomGroup = (await _roomInfoServices.Query(r => r.BuildingCode == building.BuildingCode))
            .GroupBy(r => r.LayerCode)
            .ToList();
        // Id here is the zero-based position in the grouping, unlike the 1-based numbering above,
        // so it is not a stored record id.
        for (int i = 0; i < roomGroup.Count; i++)
        {
            list.Add(new BuildingLayer()
            {
                Id = i,
                LayerCode = roomGroup[i].Key,
                LayerName = roomGroup[i].Key,
            });
        }
        return Success(list);
    }

    public async Task<ResultDto<BuildingLayer>> Read(int id)
    {
        BuildingLayer entity = await QueryById(id);
        return Success(entity);
    }

    public async Task<ResultDto<BuildingLayer>> ReadMax()
    {
        BuildingLayer entity = await QueryMax(b => b.LayerCode);
        return Success(entity);
    }

    /// <summary>
    ///     验证用户当前操作权限
    /// </summary>
    /// <returns></returns>
    private async Task<ResultDto<int>> CheckPower()
    {
        ResultDto<string> check = await _sysOperatorPowerServices.CheckPower((int)ModulePowerEnum.BuildingLayer, "");
        // The permission errors are passed through with data 0 so callers can return them as they
        // are.
        if (!check.Succeeded) { return Fail(check.Errors, 0); }

        return Success(1);
    }

    /// <summary>
    /// Runs the permission check before any field check, so an unauthorized caller gets the
    /// permission error even for invalid input; on success the data is the entity's Id.
    /// </summary>
    private async Task<ResultDto<int>> Valid(BuildingLayer buildingLayer)
    {
        ResultDto<int> powerResult = await CheckPower();
        if (!powerResult.Succeeded) { return powerResult; }

        // Building and floor codes must be non-empty, but LayerName only has to be non-null, so an
        // empty name passes.
        if (buildingLayer?.BuildingCode == null || buildingLayer?.BuildingCode.IsNotNullOrEmpty() == false)
        {
            return Fail(L.Text["楼栋号不能为空"], 0);
        }

        if (buildingLayer?.LayerCode == null || buildingLayer?.LayerCode.IsNotNullOrEmpty() == false)
        {
            return Fail(L.Text["楼层号不能为空"], 0);
        }

        if (buildingLayer?.LayerName == null) { return Fail(L.Text["楼层名称不能为空"], 0); }

        // Both codes must convert to an integer from 1 to 254, e.g. "003" gives 3 and passes while
        // "255" is rejected.
        int i = buildingLayer.BuildingCode.ToInt();
        if (i <= 0 || i > 254) { return Fail(L.Text["值({0})超出范围", buildingLayer.BuildingCode], 0); }

        i = buildingLayer.LayerCode.ToInt();
        if (i <= 0 || i > 254) { return Fail(L.Text["值({0})超出范围", buildingLayer.LayerCode], 0); }

        return Success(buildingLayer.Id);
    }

    public async Task<ResultDto<int>> Create(BuildingLayer buildingLayer)
    {
        ResultDto<int> result = await Valid(buildingLayer);
        if (!result.Succeeded) { return result; }

        // The building code plus floor code pair must be unique among stored floors.
        if (await Any(r => r.BuildingCode == buildingLayer.BuildingCode && r.LayerCode == buildingLayer.LayerCode)) { return Fail(L.Text["楼层号已存在"], 0); }

        // A non-positive returned id is treated as a failed insert, and the new id is written back
        // before auditing.
        int id = await Add(buildingLayer);
        if (id <= 0) { return Fail(L.Text["新增楼层信息失败"], 0); }

        buildingLayer.Id = id;

        await _sysLogServices.AuditAdd("BuildingLayerServices", buildingLayer, "Create");
        return Success(buildingLayer.Id);
    }

    public async Task<ResultDto<int>> Update(BuildingLayer buildingLayer)
    {
        ResultDto<int> result = await Valid(buildingLayer);
        if (!result.Succeeded) { return result; }

        // The stored row is kept to supply the old values for the audit entry written after the
        // update.
        BuildingLayer dbBuildingLayer = await Single(b => b.Id == buildingLayer.Id);
        if (dbBuildingLayer == null) { return Fail(L.Text["楼层号不存在"], 0); }

        // The record's own Id is excluded so saving it with unchanged codes is not seen as a
        // duplicate.
        if (await Any(r => r.Id != buildingLayer.Id && r.BuildingCode == buildingLayer.BuildingCode && r.LayerCode == buildingLayer.LayerCode))
        {
            return Fail(L.Text["楼层号已存在"], 0);
        }

        if (!await base.Update(buildingLayer)) { return Fail(L.Text["更新楼层信息失败"], 0); }

        await _sysLogServices.AuditUpdate("BuildingLayerServices", dbBuildingLayer, buildingLayer, "Update");
        return Success(buildingLayer.Id);
    }

    /// <summary>
    ///     更新楼层销售卡发卡开关
    /// </summary>
    /// <param name="buildingLayerDto"></param>
    /// <returns></returns>
    public async Task<ResultDto<int>> UpdateIsMakeInstallCard(BuildingLayerDto buildingLayerDto)
    {
        // Looks the floor up by building and floor code rather than Id, so the flag can be set for
        // a floor that has no stored row yet.
        BuildingLayer dbBuildingLayer = await Single(b => b.BuildingCode == buildingLayerDto.BuildingCode && b.LayerCode == buildingLayerDto.LayerCode);
        if (dbBuildingLayer == null)
        {
            // The missing row is created with the code as its name; none of Valid's checks are
            // applied here.
            dbBuildingLayer = new BuildingLayer()
            {
                BuildingCode = buildingLayerDto.BuildingCode,
                LayerCode = buildingLayerDto.LayerCode,
                LayerName = buildingLayerDto.LayerCode,
                IsMakeInstallCard = buildingLayerDto.IsMakeInstallCard,
                CreateTime = DateTime.Now
            };
            int id = await Add(dbBuildingLayer);
            if (id <= 0) { return Fail(L.Text["新增楼层信息失败"], 0); }

            dbBuildingLayer.Id = id;
        }
        else
        {
            dbBuildingLayer.IsMakeInstallCard = buildingLayerDto.IsMakeInstallCard;
            dbBuildingLayer.UpdateTime = DateTime.Now;
            if (!await base.Update(dbBuildingLayer))
            {
                return Fail(L.Text["更新楼层信息失败"], 0);
            }
        }

        return Success(dbBuildingLayer.Id);
    }

    public async Task<ResultDto<bool>> Delete(int id)
    {
        ResultDto<int> powerResult = await CheckPower();
        if (!powerResult.Succeeded) { return Fail(powerResult.Errors, false); }

        // Reuses Read, which loads by primary key.
        ResultDto<BuildingLayer> result = await Read(id);
        BuildingLayer dbBuildingLayer = result.Data;
        if (dbBuildingLayer == null) { return Fail(L.Text["记录不存在,删除失败"], false); }

        // Any room on this building and floor blocks the delete.
        List<RoomInfo> unitRooms = await _roomInfoServices.Query(r => r.BuildingCode == dbBuildingLayer.BuildingCode && r.LayerCode == dbBuildingLayer.LayerCode);
        if (unitRooms?.Count > 0) { return Fail(L.Text["客房信息表正在使用此数据，不能删除！"], false); }

        // This calls the base overload that takes the entity, not this method again.
        if (!await Delete(dbBuildingLayer)) { return Fail(L.Text["删除楼层信息失败"], false); }

        await _sysLogServices.AuditDelete("BuildingLayerServices", dbBuildingLayer, "Delete");
        return Success(true);
    }
}
