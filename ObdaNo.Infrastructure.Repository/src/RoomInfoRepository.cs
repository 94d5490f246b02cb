/*
 * Reads hotel room records through SqlSugar, joins each room to its type, building, floor and two
 * area lookups, and shapes the rows into the compact RoomStatusDto form used by a room-status
 * board. GetRoomStatusData and GetRoomStatusDataPager use the same joins, the same base filter
 * (card or Bluetooth locks, not gates), the same optional criteria and the same colour rule. The
 * paged variant adds a status filter, counts rooms per status over the filtered set, and returns
 * one page along with the totals. Colours come from the SystemConfig passed to each call and are
 * converted once per call. QueryRoomInfo loads every room without filtering and maps it with
 * Mapster.
 */
using SqlSugar;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Threading.Tasks;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.RoomInfo;
using Domain.IRepository.UnitOfWorks;
using Domain.Shared.Const;
using Domain.Shared.Enums;
using Infrastructure.Repository;
using Infrastructure.Shared.Extensions;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Furion;
using System;
using Domain.Model;
using ObdaNo.Domain.Model.QueryModels.RoomInfo;
using ObdaNo.Domain.Shared;
using Infrastructure.Shared;

namespace ObdaNo.Infrastructure.Repository;
/// <summary>
/// Repository for RoomInfo entities. The Db client used below is inherited from BaseRepository,
/// which is built from the unit-of-work manager passed to the constructor.
/// </summary>
public class RoomInfoRepository : BaseRepository<RoomInfo>, IRoomInfoRepository
{

    /// <summary>
    /// The unit-of-work manager goes straight to the base class, and this type keeps no state of
    /// its own.
    /// </summary>
    public RoomInfoRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
    {

    }

    /// <summary>
    /// Runs a query with no conditions over the RoomInfo table and maps each entity to RoomInfosDto
    /// with Mapster's Adapt.
    /// </summary>
    public async Task<List<RoomInfosDto>> QueryRoomInfo(RoomInfoQueryModel queryRoomInfoDto, PaginationModel paginationModel = default)
    {
        var query = Db.Queryable<RoomInfo>();
        // The whole table is loaded into memory before mapping, so the cost grows with the number
        // of rooms.
        var data = await query.ToListAsync();
        return data.Adapt<List<RoomInfosDto>>();
    }

    /// <summary>
    /// Builds an unpaged list of rooms for the status board. Each criterion that is set narrows the
    /// result further, because every condition is ANDed onto the base filter.
    /// </summary>
    public async Task<List<RoomStatusDto>> GetRoomStatusData(GetRoomStatusDto getRoomStatusDto, SystemConfig systemConfig)
    {
        // Left joins keep rooms whose type, building, floor or areas have no match, and their
        // joined columns come back null, so rt can be null. The base Where keeps only card-lock
        // and Bluetooth-lock rooms that are not gates.
        var query = Db.Queryable<RoomInfo>()
            .LeftJoin<RoomType>((info, type) => info.RoomTypeId == type.Id)
            .LeftJoin<Building>((info, type, building) => info.BuildingCode == building.BuildingCode)
            .LeftJoin<BuildingLayer>((info, type, building, buildingLayer) => info.BuildingCode == buildingLayer.BuildingCode && info.LayerCode == buildingLayer.LayerCode)
            .LeftJoin<AreaInfo>((info, type, building, buildingLayer, areaInfo) => info.Area1 == areaInfo.AreaCode)
            .LeftJoin<AreaInfo>((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.Area4 == areaInfo2.AreaCode)
            .Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => (info.LockType == (int)RoomInfoLockType.CardLock || info.LockType == (int)RoomInfoLockType.BleLock) && info.IsGate == false);
        // SqlSugar's Where adds the condition to the same query object, so these calls take effect
        // without reassigning query. Zero or negative ids, and null or empty strings, leave that
        // criterion out.
        if (getRoomStatusDto.RoomTypeId > 0)
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.RoomTypeId == getRoomStatusDto.RoomTypeId);
        }
        if (getRoomStatusDto.BuildingCode.IsNotEmptyOrNull())
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.BuildingCode == getRoomStatusDto.BuildingCode);
        }
        if (getRoomStatusDto.LayerCode.IsNotEmptyOrNull())
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.LayerCode == getRoomStatusDto.LayerCode);
        }
        if (getRoomStatusDto.RoomName.IsNotEmptyOrNull())
        {
            // LikeSearchRoomName switches between a substring match (Contains, translated to LIKE)
            // and exact equality. For example, "10" matches "101" and "210" only in like mode.
            if (getRoomStatusDto.LikeSearchRoomName)
            {
                query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.RoomName.Contains(getRoomStatusDto.RoomName));
            }
            else
            {
                query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.RoomName == getRoomStatusDto.RoomName);
            }
        }
        if (getRoomStatusDto.RoomInfoId > 0)
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.Id == getRoomStatusDto.RoomInfoId);
        }
        if (getRoomStatusDto.Remark.IsNotEmptyOrNull())
        {
            // Rooms with a null remark are excluded before the substring test.
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.Remark != null && info.Remark.Contains(getRoomStatusDto.Remark));
        }
        // The check-in-type and price-type flags each add an equality filter. Ticking both
        // individual and group, or both hour and day, combines them with AND and yields no rows.
        if (getRoomStatusDto.IndividualGuestRoomIsChecked)
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.CheckInTypeCode == CheckInTypeCode.Individual_Guest);
        }
        if (getRoomStatusDto.GroupGuestRoomIsChecked)
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.CheckInTypeCode == CheckInTypeCode.Group_Guest);
        }
        if (getRoomStatusDto.HourRoomIsChecked)
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.CalcPriceType == (int)CalcPriceType.Hour);
        }
        if (getRoomStatusDto.MidnightRoomIsChecked)
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.CalcPriceType == (int)CalcPriceType.Day);
        }
        if (getRoomStatusDto.OutTodayRoomIsChecked)
        {
            // Rooms due out today are those whose check-out is at or after the current moment and
            // before next midnight. At 15:00, a 14:00 check-out today is excluded and a 23:00 one
            // is included.
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => DateTime.Now <= info.CheckOutDate && info.CheckOutDate < DateTime.Now.Date.AddDays(1));
        }
        if (getRoomStatusDto.OutTomorrowRoomIsChecked)
        {
            // Rooms due out tomorrow fall between tomorrow 00:00 and the following day 00:00,
            // excluding the end. This window does not overlap today's, so setting both flags
            // returns nothing.
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => DateTime.Now.Date.AddDays(1) <= info.CheckOutDate && info.CheckOutDate < DateTime.Now.Date.AddDays(2));
        }
        #region 背景颜色
        // The configured colours are converted to hex strings here, outside the projection, and
        // captured in it as plain values.
        var vacantCleanBackground = systemConfig.RoomStatus_EmptyRoomColor.ToHexColor();
        var occupyBackground = systemConfig.RoomStatus_CheckinedRoomColor.ToHexColor();
        var maintainingBackground = systemConfig.RoomStatus_RepairingRoomColor.ToHexColor();
        var vacantDirtyBackground = systemConfig.RoomStatus_DirtyRoomColor.ToHexColor();
        #endregion
        // The bg ternary picks the colour by status: VacantClean and Occupy use their enum values,
        // status 2 gets the repair colour and status 3 the dirty colour. Any other code falls back
        // to the vacant-clean colour. Price is cast to float? to fit the DTO field.
        var data = await query.Select((info, type, building, buildingLayer, areaInfo, areaInfo2) => new RoomStatusDto
        {
            Id = info.Id,
            bc = info.BuildingCode,
            lc = info.LayerCode,
            rc = info.RoomCode,
            sr = info.SubRoomCode,
            rn = info.RoomName,
            ri = info.RoomTypeId,
            rt = type.TypeName,
            p = (float?)info.RoomPrice,
            a1 = info.Area1,
            a4 = info.Area4,
            ln = info.LockNo,
            r = info.Remark,
            sc = info.StatusCode,
            cc = info.CurrCardCount,
            ci = info.CheckInDate,
            co = info.CheckOutDate,
            ul = info.UsersList,
            ct = info.CheckInTypeCode,
            cp = info.CalcPriceType,
            bn = info.BillNo,
            sl = info.StartCleanDate,
            so = info.StartOpenedDate,
            se = info.StartRepairDate,
            pc = info.PlanCheckInDate,
            bg = info.StatusCode == (int)RoomInfoStatus.VacantClean ? vacantCleanBackground : (info.StatusCode == (int)RoomInfoStatus.Occupy ? occupyBackground : (info.StatusCode == 2 ? maintainingBackground : (info.StatusCode == 3 ? vacantDirtyBackground : vacantCleanBackground))),
        }).ToListAsync();

        // When no room matches, ToListAsync yields an empty list rather than null.
        return data;
    }
    /// <summary>
    /// 房态图-房间列表页面。有统计信息
    /// </summary>
    /// <param name="queryModel"></param>
    /// <param name="paginationModel"></param>
    /// <param name="systemConfig"></param>
    /// <returns></returns>
    public async Task<RoomStatusPagerDto> GetRoomStatusDataPager(RoomStatusQueryModel queryModel, PaginationModel paginationModel, SystemConfig systemConfig)
    {
        // Uses the same joins and base filter as GetRoomStatusData but starts from
        // QueryableWithAttr. The projected fields and colour rule below mirror that method.
        var query = Db.QueryableWithAttr<RoomInfo>()
            .LeftJoin<RoomType>((info, type) => info.RoomTypeId == type.Id)
            .LeftJoin<Building>((info, type, building) => info.BuildingCode == building.BuildingCode)
            .LeftJoin<BuildingLayer>((info, type, building, buildingLayer) => info.BuildingCode == buildingLayer.BuildingCode && info.LayerCode == buildingLayer.LayerCode)
            .LeftJoin<AreaInfo>((info, type, building, buildingLayer, areaInfo) => info.Area1 == areaInfo.AreaCode)
            .LeftJoin<AreaInfo>((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.Area4 == areaInfo2.AreaCode)
            .Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => ((int)info.LockType == (int)RoomInfoLockType.CardLock || (int)info.LockType == (int)RoomInfoLockType.BleLock) && info.IsGate == false);
        if (queryModel.RoomTypeId > 0)
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.RoomTypeId == queryModel.RoomTypeId);
        }
        if (queryModel.BuildingCode.IsNotEmptyOrNull())
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.BuildingCode == queryModel.BuildingCode);
        }
        if (queryModel.LayerCode.IsNotEmptyOrNull())
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.LayerCode == queryModel.LayerCode);
        }
        // This is the only place a single status code is filtered on. A value of zero or less
        // keeps all statuses.
        if (queryModel.RoomStatusCode > 0)
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.StatusCode == queryModel.RoomStatusCode);
        }        
        if (queryModel.RoomName.IsNotEmptyOrNull())
        {
            if (queryModel.LikeSearchRoomName)
            {
                query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.RoomName.Contains(queryModel.RoomName));
            }
            else
            {
                query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.RoomName == queryModel.RoomName);
            }
        }
        if (queryModel.RoomInfoId > 0)
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.Id == queryModel.RoomInfoId);
        }
        if (queryModel.Remark.IsNotEmptyOrNull())
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.Remark != null && info.Remark.Contains(queryModel.Remark));
        }
        if (queryModel.IndividualGuestRoomIsChecked)
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.CheckInTypeCode == CheckInTypeCode.Individual_Guest);
        }
        if (queryModel.GroupGuestRoomIsChecked)
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.CheckInTypeCode == CheckInTypeCode.Group_Guest);
        }
        if (queryModel.HourRoomIsChecked)
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.CalcPriceType == (int)CalcPriceType.Hour);
        }
        if (queryModel.MidnightRoomIsChecked)
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => info.CalcPriceType == (int)CalcPriceType.Day);
        }
        // The day windows match the unpaged method: today runs from now until next midnight, and
        // tomorrow is the full next calendar day.
        if (queryModel.OutTodayRoomIsChecked)
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => DateTime.Now <= info.CheckOutDate && info.CheckOutDate < DateTime.Now.Date.AddDays(1));
        }
        if (queryModel.OutTomorrowRoomIsChecked)
        {
            query.Where((info, type, building, buildingLayer, areaInfo, areaInfo2) => DateTime.Now.Date.AddDays(1) <= info.CheckOutDate && info.CheckOutDate < DateTime.Now.Date.AddDays(2));
        }
        #region 背景颜色
        var vacantCleanBackground = systemConfig.RoomStatus_EmptyRoomColor.ToHexColor();
        var occupyBackground = systemConfig.RoomStatus_CheckinedRoomColor.ToHexColor();
        var maintainingBackground = systemConfig.RoomStatus_RepairingRoomColor.ToHexColor();
        var vacantDirtyBackground = systemConfig.RoomStatus_DirtyRoomColor.ToHexColor();
        #endregion
        //统计
        var summary = new RoomStatusSummaryDto();
        // Counts rooms per status over the filtered set in one grouped query that runs before
        // paging. The summary therefore covers every matching room, not just the current page.
        var totalStatusCounts =await query.GroupBy((info, type, building, buildingLayer, areaInfo, areaInfo2) => new
        {
            info.StatusCode
        }).Select((info, type, building, buildingLayer, areaInfo, areaInfo2) => new
        {
            info.StatusCode,
            Count = SqlFunc.AggregateCount(info.Id)
        }).ToListAsync();
        // Each named status total sums its matching groups. A status with no rows gives 0, because
        // Sum over an empty sequence is 0.
        summary.VacantCleanCount = totalStatusCounts.Where(y => y.StatusCode == (int)RoomInfoStatus.VacantClean).Sum(x=>x.Count);//空房可清洁
        summary.OccupyCount = totalStatusCounts.Where(y => y.StatusCode == (int)RoomInfoStatus.Occupy).Sum(x => x.Count);//在住
        summary.MaintainingCount = totalStatusCounts.Where(y => y.StatusCode == (int)RoomInfoStatus.Maintaining).Sum(x => x.Count);//维修
        summary.VacantDirtyCount = totalStatusCounts.Where(y => y.StatusCode == (int)RoomInfoStatus.VacantDirty).Sum(x => x.Count);//空脏
        // TotalCount adds up every group, so rooms whose status is outside the four named ones are
        // still counted here.
        summary.TotalCount = totalStatusCounts.Sum(x => x.Count);

        // The projection is only defined here. It runs when ToPageListAsync is awaited.
        var listQuery= query.Select((info, type, building, buildingLayer, areaInfo, areaInfo2) => new RoomStatusDto
        {
            Id = info.Id,
            bc = info.BuildingCode,
            lc = info.LayerCode,
            rc = info.RoomCode,
            sr = info.SubRoomCode,
            rn = info.RoomName,
            ri = info.RoomTypeId,
            rt = type.TypeName,
            p = (float?)info.RoomPrice,
            a1 = info.Area1,
            a4 = info.Area4,
            ln = info.LockNo,
            r = info.Remark,
            sc = info.StatusCode,
            cc = info.CurrCardCount,
            ci = info.CheckInDate,
            co = info.CheckOutDate,
            ul = info.UsersList,
            ct = info.CheckInTypeCode,
            cp = info.CalcPriceType,
            bn = info.BillNo,
            sl = info.StartCleanDate,
            so = info.StartOpenedDate,
            se = info.StartRepairDate,
            pc = info.PlanCheckInDate,
            bg = info.StatusCode == (int)RoomInfoStatus.VacantClean ? vacantCleanBackground : (info.StatusCode == (int)RoomInfoStatus.Occupy ? occupyBackground : (info.StatusCode == 2 ? maintainingBackground : (info.StatusCode == 3 ? vacantDirtyBackground : vacantCleanBackground))),
        });
        // RefAsync lets the async paging call write back the total row count, which is then read
        // through Value.
        RefAsync<int> totalRecords = 0;
        // PageNumber and PageSize are passed straight to SqlSugar's paging, and the returned list
        // holds at most one page.
        var listData = await listQuery.ToPageListAsync(paginationModel.PageNumber, paginationModel.PageSize, totalRecords);
        // Total pages use ceiling division: 45 records at 20 per page gives (45 + 19) / 20 = 3. A
        // page size of 0 or less yields 0 pages instead of dividing by zero.
        return new RoomStatusPagerDto
        {
            List= listData,
            AllPageIndex=paginationModel.PageNumber,
            AllPageSize=paginationModel.PageSize,
            AllTotalRecords=totalRecords.Value,
            AllTotalPages=paginationModel.PageSize > 0 ? (totalRecords.Value + paginationModel.PageSize - 1) / paginationModel.PageSize : 0,
            Summary=summary
        };
    }
    
}
