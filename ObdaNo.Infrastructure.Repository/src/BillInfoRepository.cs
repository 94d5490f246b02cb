/*
 * Runs SqlSugar read queries that join bill records to their bill-room rows and to room info, and
 * recomputes a bill's overall state from its rooms' statuses. Each query method follows the same
 * path: it replaces null arguments with defaults, builds a three-table join, adds a Where clause
 * only for each criterion that is set, sorts descending, projects to BillInfoDto, and then either
 * pages the result or fetches every row. The join starts from bill-room rows, so a bill with
 * several rooms yields one result row per matching room row, and Rows counts those rows, not
 * bills. Db and Update are inherited from BaseRepository, which receives the unit-of-work manager
 * through the constructor.
 */
using Domain.IRepository.UnitOfWorks;
using Domain.Model;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using Infrastructure.Repository;
using Infrastructure.Shared.Extensions;
using SqlSugar;

namespace ObdaNo.Infrastructure.Repository;

/// <summary>
/// Every query method here projects the same field list into BillInfoDto, so a DTO field added or
/// renamed must be changed in all five Select blocks.
/// </summary>
public class BillInfoRepository : BaseRepository<BillInfo>, IBillInfoRepository
{
    /// <summary>
    /// Only hands the unit-of-work manager to the base class. Any transaction or connection
    /// handling behind Db comes from there, not from this class.
    /// </summary>
    public BillInfoRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
    {
    }

    /// <summary>
    /// This is the general search. Every filter below is optional and combined with AND. The result
    /// is one page, or every row when paging is disabled.
    /// </summary>
    public async Task<PagerDto<BillInfoDto>?> GetBillInfos(BillInfoQueryModel queryModel, PaginationModel paginationModel)
    {
        // A fresh query model stands in for null, so only the filters that its default values
        // switch on are applied.
        if (queryModel is null)
            queryModel = new BillInfoQueryModel();
        if (paginationModel is null)
            paginationModel = new PaginationModel();

        // The inner join drops bills that have no bill-room row. The left join keeps room rows
        // whose RoomName has no RoomInfo match. RoomInfo is joined but no column of it is read
        // here.
        var q = Db.Queryable<BillInfo>()
            .InnerJoin<BillRooms>((billInfo, billRooms) => billInfo.BillNo == billRooms.BillNo)
            .LeftJoin<RoomInfo>((billInfo, billRooms, roomInfo) => billRooms.RoomName == roomInfo.RoomName);
        if (queryModel.BuildingCode.IsNotEmptyOrNull())
        {
            q = q.Where((billInfo, billRooms, roomInfo) => billRooms.BuildingCode == queryModel.BuildingCode);
        }

        if (queryModel.LayerCode.IsNotEmptyOrNull())
        {
            q = q.Where((billInfo, billRooms, roomInfo) => billRooms.LayerCode == queryModel.LayerCode);
        }

        if (queryModel.RoomName.IsNotEmptyOrNull())
        {
            // SqlSugar turns Contains into a LIKE substring match, so a partial room name such as
            // "10" matches "101" and "210".
            q = q.Where((billInfo, billRooms, roomInfo) => billRooms.RoomName.Contains(queryModel.RoomName));
        }

        // A Status of -1 or lower turns this filter off. Zero and above must match the room row's
        // status exactly.
        if (queryModel.Status > -1)
        {
            q = q.Where((billInfo, billRooms, roomInfo) => billRooms.Status == queryModel.Status);
        }

        if (queryModel.EmpID.IsNotEmptyOrNull())
        {
            // The string "-1" acts as "any operator", so no filter is added for it, just as for an
            // empty value.
            if (queryModel.EmpID != "-1")
                q = q.Where((billInfo, billRooms, roomInfo) => billRooms.Operator == queryModel.EmpID);
        }

        if (queryModel.GuestName.IsNotEmptyOrNull())
        {
            // The null check keeps rows whose GuestName is null out of the LIKE comparison.
            q = q.Where((billInfo, billRooms, roomInfo) =>
                billInfo.GuestName != null && billInfo.GuestName.Contains(queryModel.GuestName));
        }

        // TimeMode picks the room-row date column that StartDate and EndDate apply to. Any other
        // value, including null, adds no date filter even when dates are given.
        switch (queryModel.TimeMode)
        {
            case "CheckIn":
                // Without a StartDate, only an upper bound is set, and only when EndDate is
                // present. With neither date, no date filter is added.
                if (queryModel.StartDate is null)
                {
                    // The upper bound is exclusive at EndDate plus one day. An EndDate at midnight
                    // of day D gives "InDate < midnight of D+1", so a check-in at 23:30 on D still
                    // matches. If EndDate carries a time, the bound shifts by that time.
                    if (queryModel.EndDate is not null)
                        q = q.Where((billInfo, billRooms, roomInfo) =>
                            billRooms.InDate < queryModel.EndDate.Value.AddDays(1));
                }
                else
                {
                    // The lower bound is inclusive at StartDate exactly as given, with no
                    // truncation to the day.
                    if (queryModel.EndDate is null)
                        q = q.Where((billInfo, billRooms, roomInfo) => queryModel.StartDate <= billRooms.InDate);
                    else
                        q = q.Where((billInfo, billRooms, roomInfo) =>
                            queryModel.StartDate <= billRooms.InDate &&
                            billRooms.InDate < queryModel.EndDate.Value.AddDays(1));
                }

                break;
            case "CheckOut":
                // RealOutDate is used here. Rows with a null RealOutDate fail any SQL comparison
                // against it, so rooms that are still open never match a CheckOut range.
                if (queryModel.StartDate is null)
                {
                    if (queryModel.EndDate is not null)
                        q = q.Where((billInfo, billRooms, roomInfo) =>
                            billRooms.RealOutDate < queryModel.EndDate.Value.AddDays(1));
                }
                else
                {
                    if (queryModel.EndDate is null)
                        q = q.Where((billInfo, billRooms, roomInfo) => queryModel.StartDate <= billRooms.RealOutDate);
                    else
                        q = q.Where((billInfo, billRooms, roomInfo) =>
                            queryModel.StartDate <= billRooms.RealOutDate &&
                            billRooms.RealOutDate < queryModel.EndDate.Value.AddDays(1));
                }

                break;
            // PlanCheckOut matches on the planned date and also requires RealOutDate to be null.
            // Rooms that are already checked out are excluded in every branch, even with no dates
            // given.
            case "PlanCheckOut":
                if (queryModel.StartDate is null)
                {
                    if (queryModel.EndDate is not null)
                        q = q.Where((billInfo, billRooms, roomInfo) =>
                            billRooms.PlanOutDate < queryModel.EndDate.Value.AddDays(1) &&
                            billRooms.RealOutDate == null);
                }
                else
                {
                    if (queryModel.EndDate is null)
                        q = q.Where((billInfo, billRooms, roomInfo) =>
                            queryModel.StartDate <= billRooms.PlanOutDate && billRooms.RealOutDate == null);
                    else
                        q = q.Where((billInfo, billRooms, roomInfo) =>
                            queryModel.StartDate <= billRooms.PlanOutDate &&
                            billRooms.PlanOutDate < queryModel.EndDate.Value.AddDays(1) &&
                            billRooms.RealOutDate == null);
                }

                // After the switch, q holds every filter chosen so far. Sorting and projection are
                // added on top of it and run only when the query is executed.
                break;
        }

        // Rows are sorted by BillNo descending only. Rows of one bill stay grouped, but their
        // order within the bill is not fixed.
        var orderby = q.OrderByDescending((billInfo, billRooms, roomInfo) => new { BillNo = billInfo.BillNo });
        // Bill-level fields come from billInfo, and room-level fields (dates, status, cards,
        // contact data) come from the bill-room row.
        var select = orderby.Select((billInfo, billRooms, roomInfo) => new BillInfoDto
        {
            BillNo = billInfo.BillNo,
            BillState = billInfo.BillState,
            BillType = billInfo.BillType,
            CheckInTypeCode = billInfo.CheckInTypeCode,
            GuestNo = billInfo.GuestNo,
            GuestName = billInfo.GuestName,
            IDType = billInfo.IDType,
            IDCode = billInfo.IDCode,
            BuildingCode = billRooms.BuildingCode,
            LayerCode = billRooms.LayerCode,
            RoomCode = billRooms.RoomCode,
            SubRoomCode = billRooms.SubRoomCode,
            RoomName = billRooms.RoomName,
            RoomTypeId = billRooms.RoomTypeId,
            Price = billRooms.Price,
            InDate = billRooms.InDate,
            PlanOutDate = billRooms.PlanOutDate,
            RealOutDate = billRooms.RealOutDate,
            CalcPriceType = billRooms.CalcPriceType,
            MakeCardCount = billRooms.MakeCardCount,
            ReturnCardCount = billRooms.ReturnCardCount,
            CheckInWithOutCard = billRooms.CheckInWithOutCard,
            CheckOutWithOutCard = billRooms.CheckOutWithOutCard,
            Status = billRooms.Status,
            Area1 = billRooms.Area1,
            Area2 = billRooms.Area2,
            Remark = billRooms.Remark,
            Operator = billRooms.Operator,
            ExtRooms = billRooms.ExtRooms,
            FloorList = billRooms.FloorList,
            PMSLineId = billRooms.PMSLineId,
            WeChatCodeUrl = billRooms.WeChatCodeUrl,
            PhoneNumber = billRooms.PhoneNumber,
            OpenPwd = billRooms.OpenPwd,
            NewPhoneNumber = billRooms.NewPhoneNumber
        });
        // RefAsync lets ToPageListAsync write the total row count across all pages back into this
        // variable while it returns only the requested page.
        RefAsync<int> total = 0;
        List<BillInfoDto>? datas;
        // With DisablePager set, all matching rows are loaded and the total is just their count.
        // Otherwise Rows holds the full count while Datas holds only the page for PageNumber and
        // PageSize.
        if (paginationModel.DisablePager)
        {
            datas = await select.ToListAsync();
            total = datas.Count;
        }
        else
            datas = await select.ToPageListAsync(paginationModel.PageNumber, paginationModel.PageSize, total);
        // Rows is the total number of matching rows and Datas the rows returned now. The two are
        // equal only when paging is off.
        return new PagerDto<BillInfoDto>
        {
            Rows = total.Value,
            Datas = datas
        };
    }

    /// <summary>
    /// Only RoomName is read from the query model. Every other filter field is ignored by this
    /// method.
    /// </summary>
    public async Task<PagerDto<BillInfoDto>?> GetCheckedInBillInfos(BillInfoQueryModel queryModel,
        PaginationModel paginationModel)
    {
        if (queryModel is null)
            queryModel = new BillInfoQueryModel();
        if (paginationModel is null)
            paginationModel = new PaginationModel();

        // Unlike the general search, both joins are inner, so a room row whose RoomName has no
        // RoomInfo match is dropped. Room status must be 0 or 1 and the RoomInfo status code must
        // be 1.
        var q = Db.Queryable<BillInfo>()
            .InnerJoin<BillRooms>((billInfo, billRooms) => billInfo.BillNo == billRooms.BillNo)
            .InnerJoin<RoomInfo>((billInfo, billRooms, roomInfo) => billRooms.RoomName == roomInfo.RoomName)
            .Where((billInfo, billRooms, roomInfo) =>
                (billRooms.Status == 0 || billRooms.Status == 1) && roomInfo.StatusCode == 1);
        if (queryModel.RoomName.IsNotEmptyOrNull())
        {
            // The name is matched on RoomInfo's RoomName. The join makes it equal to the bill-room
            // name, so the LIKE substring match gives the same rows either way.
            q = q.Where((billInfo, billRooms, roomInfo) => roomInfo.RoomName.Contains(queryModel.RoomName));
        }

        var orderby = q.OrderByDescending((billInfo, billRooms, roomInfo) => new { BillNo = billInfo.BillNo });
        var select = orderby.Select((billInfo, billRooms, roomInfo) => new BillInfoDto
        {
            BillNo = billInfo.BillNo,
            BillState = billInfo.BillState,
            BillType = billInfo.BillType,
            CheckInTypeCode = billInfo.CheckInTypeCode,
            GuestNo = billInfo.GuestNo,
            GuestName = billInfo.GuestName,
            IDType = billInfo.IDType,
            IDCode = billInfo.IDCode,
            BuildingCode = billRooms.BuildingCode,
            LayerCode = billRooms.LayerCode,
            RoomCode = billRooms.RoomCode,
            SubRoomCode = billRooms.SubRoomCode,
            RoomName = billRooms.RoomName,
            RoomTypeId = billRooms.RoomTypeId,
            Price = billRooms.Price,
            InDate = billRooms.InDate,
            PlanOutDate = billRooms.PlanOutDate,
            RealOutDate = billRooms.RealOutDate,
            CalcPriceType = billRooms.CalcPriceType,
            MakeCardCount = billRooms.MakeCardCount,
            ReturnCardCount = billRooms.ReturnCardCount,
            CheckInWithOutCard = billRooms.CheckInWithOutCard,
            CheckOutWithOutCard = billRooms.CheckOutWithOutCard,
            Status = billRooms.Status,
            Area1 = billRooms.Area1,
            Area2 = billRooms.Area2,
            Remark = billRooms.Remark,
            Operator = billRooms.Operator,
            ExtRooms = billRooms.ExtRooms,
            FloorList = billRooms.FloorList,
            PMSLineId = billRooms.PMSLineId,
            WeChatCodeUrl = billRooms.WeChatCodeUrl,
            PhoneNumber = billRooms.PhoneNumber,
            OpenPwd = billRooms.OpenPwd,
            NewPhoneNumber = billRooms.NewPhoneNumber
        });
        // Paging works as in the general search: the full count comes through RefAsync, or from
        // the list length when paging is off.
        RefAsync<int> total = 0;
        List<BillInfoDto>? datas;
        if (paginationModel.DisablePager)
        {
            datas = await select.ToListAsync();
            total = datas.Count;
        }
        else
            datas = await select.ToPageListAsync(paginationModel.PageNumber, paginationModel.PageSize, total);
        return new PagerDto<BillInfoDto>
        {
            Rows = total.Value,
            Datas = datas
        };
    }

    /// <summary>
    /// Returns rooms with a status below 2 whose planned check-out falls before a cutoff computed
    /// from the current time. Only EmpID and AheadTime are read from the query model.
    /// </summary>
    public async Task<PagerDto<BillInfoDto>?> GetPlanCheckOutBillInfos(BillInfoQueryModel queryModel,
        PaginationModel paginationModel)
    {
        if (queryModel is null)
            queryModel = new BillInfoQueryModel();
        if (paginationModel is null)
            paginationModel = new PaginationModel();

        // The status filter is part of the base query, so it holds even when no other criterion is
        // set.
        var q = Db.Queryable<BillInfo>()
            .InnerJoin<BillRooms>((billInfo, billRooms) => billInfo.BillNo == billRooms.BillNo)
            .LeftJoin<RoomInfo>((billInfo, billRooms, roomInfo) => billRooms.RoomName == roomInfo.RoomName)
            .Where((billInfo, billRooms, roomInfo) => billRooms.Status < 2);
        // As in the general search, an empty EmpID or "-1" leaves all operators in the result.
        if (queryModel.EmpID.IsNotEmptyOrNull())
        {
            if (queryModel.EmpID != "-1")
                q = q.Where((billInfo, billRooms, roomInfo) => billRooms.Operator == queryModel.EmpID);
        }

        // The cutoff is now plus AheadTime minutes, with null treated as 0. For example, AheadTime
        // 30 at 14:00 gives a cutoff of 14:30. Any EndDate the caller passed in is overwritten on
        // the caller's own query model object.
        queryModel.EndDate = DateTime.Now.AddMinutes(queryModel.AheadTime ?? 0);
        // The strict comparison leaves out rooms planned exactly at the cutoff. A null PlanOutDate
        // never matches. RealOutDate is not checked here; only Status < 2 limits the rows.
        q = q.Where((billInfo, billRooms, roomInfo) => billRooms.PlanOutDate < queryModel.EndDate);

        // Sorting is by planned check-out descending, so the latest planned departures come first.
        var orderby = q.OrderByDescending((billInfo, billRooms, roomInfo) => new
        {
            PlanOutDate = billRooms.PlanOutDate
        });
        var select = orderby.Select((billInfo, billRooms, roomInfo) => new BillInfoDto
        {
            BillNo = billInfo.BillNo,
            BillState = billInfo.BillState,
            BillType = billInfo.BillType,
            CheckInTypeCode = billInfo.CheckInTypeCode,
            GuestNo = billInfo.GuestNo,
            GuestName = billInfo.GuestName,
            IDType = billInfo.IDType,
            IDCode = billInfo.IDCode,
            BuildingCode = billRooms.BuildingCode,
            LayerCode = billRooms.LayerCode,
            RoomCode = billRooms.RoomCode,
            SubRoomCode = billRooms.SubRoomCode,
            RoomName = billRooms.RoomName,
            RoomTypeId = billRooms.RoomTypeId,
            Price = billRooms.Price,
            InDate = billRooms.InDate,
            PlanOutDate = billRooms.PlanOutDate,
            RealOutDate = billRooms.RealOutDate,
            CalcPriceType = billRooms.CalcPriceType,
            MakeCardCount = billRooms.MakeCardCount,
            ReturnCardCount = billRooms.ReturnCardCount,
            CheckInWithOutCard = billRooms.CheckInWithOutCard,
            CheckOutWithOutCard = billRooms.CheckOutWithOutCard,
            Status = billRooms.Status,
            Area1 = billRooms.Area1,
            Area2 = billRooms.Area2,
            Remark = billRooms.Remark,
            Operator = billRooms.Operator,
            ExtRooms = billRooms.ExtRooms,
            FloorList = billRooms.FloorList,
            PMSLineId = billRooms.PMSLineId,
            WeChatCodeUrl = billRooms.WeChatCodeUrl,
            PhoneNumber = billRooms.PhoneNumber,
            OpenPwd = billRooms.OpenPwd,
            NewPhoneNumber = billRooms.NewPhoneNumber
        });
        // Paging follows the same rule as the other query methods: the total count is written back
        // through RefAsync, or taken from the list length.
        RefAsync<int> total = 0;
        List<BillInfoDto>? datas;
        if (paginationModel.DisablePager)
        {
            datas = await select.ToListAsync();
            total = datas.Count;
        }
        else
            datas = await select.ToPageListAsync(paginationModel.PageNumber, paginationModel.PageSize, total);
        return new PagerDto<BillInfoDto>
        {
            Rows = total.Value,
            Datas = datas
        };
    }

    /// <summary>
    /// Keeps only room rows whose CheckOutWithOutCard is 1 or more, with optional operator and real
    /// check-out date filters. TimeMode is not read.
    /// </summary>
    public async Task<PagerDto<BillInfoDto>?> GetWithOutCardCheckOutBillInfos(BillInfoQueryModel queryModel,
        PaginationModel paginationModel)
    {
        if (queryModel is null)
            queryModel = new BillInfoQueryModel();
        if (paginationModel is null)
            paginationModel = new PaginationModel();

        var q = Db.Queryable<BillInfo>()
            .InnerJoin<BillRooms>((billInfo, billRooms) => billInfo.BillNo == billRooms.BillNo)
            .LeftJoin<RoomInfo>((billInfo, billRooms, roomInfo) => billRooms.RoomName == roomInfo.RoomName)
            .Where((billInfo, billRooms, roomInfo) => billRooms.CheckOutWithOutCard >= 1);
        // "-1" or an empty EmpID means no operator filter.
        if (queryModel.EmpID.IsNotEmptyOrNull())
        {
            if (queryModel.EmpID != "-1")
                q = q.Where((billInfo, billRooms, roomInfo) => billRooms.Operator == queryModel.EmpID);
        }

        if (queryModel is not null)
        {
            // The date range always applies to RealOutDate with the same inclusive start and
            // exclusive end-plus-one-day rule as the general search. Rows without a real check-out
            // fail any range that is given.
            if (queryModel.StartDate is null)
            {
                if (queryModel.EndDate is not null)
                    q = q.Where((billInfo, billRooms, roomInfo) =>
                        billRooms.RealOutDate < queryModel.EndDate.Value.AddDays(1));
            }
            else
            {
                if (queryModel.EndDate is null)
                    q = q.Where((billInfo, billRooms, roomInfo) => queryModel.StartDate <= billRooms.RealOutDate);
                else
                    q = q.Where((billInfo, billRooms, roomInfo) =>
                        queryModel.StartDate <= billRooms.RealOutDate &&
                        billRooms.RealOutDate < queryModel.EndDate.Value.AddDays(1));
            }
        }

        // Sorted by BillNo descending, like the general search.
        var orderby = q.OrderByDescending((billInfo, billRooms, roomInfo) => new { BillNo = billInfo.BillNo });
        var select = orderby.Select((billInfo, billRooms, roomInfo) => new BillInfoDto
        {
            BillNo = billInfo.BillNo,
            BillState = billInfo.BillState,
            BillType = billInfo.BillType,
            CheckInTypeCode = billInfo.CheckInTypeCode,
            GuestNo = billInfo.GuestNo,
            GuestName = billInfo.GuestName,
            IDType = billInfo.IDType,
            IDCode = billInfo.IDCode,
            BuildingCode = billRooms.BuildingCode,
            LayerCode = billRooms.LayerCode,
            RoomCode = billRooms.RoomCode,
            SubRoomCode = billRooms.SubRoomCode,
            RoomName = billRooms.RoomName,
            RoomTypeId = billRooms.RoomTypeId,
            Price = billRooms.Price,
            InDate = billRooms.InDate,
            PlanOutDate = billRooms.PlanOutDate,
            RealOutDate = billRooms.RealOutDate,
            CalcPriceType = billRooms.CalcPriceType,
            MakeCardCount = billRooms.MakeCardCount,
            ReturnCardCount = billRooms.ReturnCardCount,
            CheckInWithOutCard = billRooms.CheckInWithOutCard,
            CheckOutWithOutCard = billRooms.CheckOutWithOutCard,
            Status = billRooms.Status,
            Area1 = billRooms.Area1,
            Area2 = billRooms.Area2,
            Remark = billRooms.Remark,
            Operator = billRooms.Operator,
            ExtRooms = billRooms.ExtRooms,
            FloorList = billRooms.FloorList,
            PMSLineId = billRooms.PMSLineId,
            WeChatCodeUrl = billRooms.WeChatCodeUrl,
            PhoneNumber = billRooms.PhoneNumber,
            OpenPwd = billRooms.OpenPwd,
            NewPhoneNumber = billRooms.NewPhoneNumber
        });
        // Same paging rule as the other query methods: the full count is written back through
        // RefAsync, or taken from the list length.
        RefAsync<int> total = 0;
        List<BillInfoDto>? datas;
        if (paginationModel.DisablePager)
        {
            datas = await select.ToListAsync();
            total = datas.Count;
        }
        else
            datas = await select.ToPageListAsync(paginationModel.PageNumber, paginationModel.PageSize, total);
        return new PagerDto<BillInfoDto>
        {
            Rows = total.Value,
            Datas = datas
        };
    }

    /// <summary>
    /// Returns every open room whose planned check-out is within earlyWarningLongRentingDays days,
    /// with no paging. Each returned row also gets a RemainingDays count filled in.
    /// </summary>
    public async Task<List<BillInfoDto>?> GetEarlyWarningBillInfos(BillInfoQueryModel queryModel,
        int earlyWarningLongRentingDays)
    {
        // Both joins are inner, so a room row must have a RoomInfo with the same name to be
        // included.
        var q = Db.Queryable<BillInfo>()
            .InnerJoin<BillRooms>((billInfo, billRooms) => billInfo.BillNo == billRooms.BillNo)
            .InnerJoin<RoomInfo>((billInfo, billRooms, roomInfo) => billRooms.RoomName == roomInfo.RoomName);
        // Only open rooms are kept: no real check-out yet, status 0 or 1, and a planned check-out
        // date. DateDiff counts days from now to PlanOutDate, compared with
        // earlyWarningLongRentingDays. A stay already past its planned end gives a negative
        // count, so it always passes this test.
        q = q.Where((billInfo, billRooms, roomInfo) =>
            billRooms.RealOutDate == null && (billRooms.Status == 0 || billRooms.Status == 1) &&
            billRooms.PlanOutDate != null &&
            SqlFunc.DateDiff(DateType.Day, DateTime.Now, billRooms.PlanOutDate.Value) <=
            earlyWarningLongRentingDays);

        // Building, layer and room-name filters work as in the general search and narrow the
        // warning list further.
        if (queryModel.BuildingCode.IsNotEmptyOrNull())
        {
            q = q.Where((billInfo, billRooms, roomInfo) => billRooms.BuildingCode == queryModel.BuildingCode);
        }

        if (queryModel.LayerCode.IsNotEmptyOrNull())
        {
            q = q.Where((billInfo, billRooms, roomInfo) => billRooms.LayerCode == queryModel.LayerCode);
        }

        if (queryModel.RoomName.IsNotEmptyOrNull())
        {
            q = q.Where((billInfo, billRooms, roomInfo) => billRooms.RoomName.Contains(queryModel.RoomName));
        }

        // Sorting is by BillNo descending, not by how soon the stay ends.
        var orderby = q.OrderByDescending((billInfo, billRooms, roomInfo) => new { BillNo = billInfo.BillNo });
        var select = orderby.Select((billInfo, billRooms, roomInfo) => new BillInfoDto
        {
            BillNo = billInfo.BillNo,
            BillState = billInfo.BillState,
            BillType = billInfo.BillType,
            CheckInTypeCode = billInfo.CheckInTypeCode,
            GuestNo = billInfo.GuestNo,
            GuestName = billInfo.GuestName,
            IDType = billInfo.IDType,
            IDCode = billInfo.IDCode,
            BuildingCode = billRooms.BuildingCode,
            LayerCode = billRooms.LayerCode,
            RoomCode = billRooms.RoomCode,
            SubRoomCode = billRooms.SubRoomCode,
            RoomName = billRooms.RoomName,
            RoomTypeId = billRooms.RoomTypeId,
            Price = billRooms.Price,
            InDate = billRooms.InDate,
            PlanOutDate = billRooms.PlanOutDate,
            RealOutDate = billRooms.RealOutDate,
            CalcPriceType = billRooms.CalcPriceType,
            MakeCardCount = billRooms.MakeCardCount,
            ReturnCardCount = billRooms.ReturnCardCount,
            CheckInWithOutCard = billRooms.CheckInWithOutCard,
            CheckOutWithOutCard = billRooms.CheckOutWithOutCard,
            Status = billRooms.Status,
            Area1 = billRooms.Area1,
            Area2 = billRooms.Area2,
            Remark = billRooms.Remark,
            Operator = billRooms.Operator,
            ExtRooms = billRooms.ExtRooms,
            FloorList = billRooms.FloorList,
            PMSLineId = billRooms.PMSLineId,
            WeChatCodeUrl = billRooms.WeChatCodeUrl,
            PhoneNumber = billRooms.PhoneNumber,
            OpenPwd = billRooms.OpenPwd,
            NewPhoneNumber = billRooms.NewPhoneNumber
        });
        // Every matching row is loaded into memory, because RemainingDays is computed in C# after
        // the query.
        List<BillInfoDto>? datas;
        datas = await select.ToListAsync();

        // PlanOutDate.Value cannot throw here, because the query already required PlanOutDate to
        // be non-null.
        foreach (var data in datas)
        {
            // The difference is in whole calendar days, with the time of day ignored. A check-out
            // planned at 10:00 three days ahead gives 3 even at 22:00 today, and a stay planned to
            // end yesterday gives -1.
            data.RemainingDays = data.PlanOutDate.Value.Date.Subtract(DateTime.Now.Date).Days;
        }

        // The list is returned as-is, in the database's BillNo-descending order.
        return datas;
    }

    /// <summary>
    ///     更新订单状态
    /// </summary>
    /// <param name="billNo"></param>
    /// <returns></returns>
    public async Task<bool> UpdateStatus(string billNo)
    {
        // The bill is loaded first. If no bill has this number, nothing is read or written and
        // false is returned.
        var billInfo = await Db.Queryable<BillInfo>().Where(b => b.BillNo == billNo).FirstAsync();
        if (billInfo is null)
            return false;
        // All room rows of the bill are read, and their distinct non-null statuses are collected.
        // Rows with a null status take no part in the decision.
        var billRooms = await Db.Queryable<BillRooms>().Where(b => b.BillNo == billNo).ToListAsync();
        var statusList = new List<byte>();
        foreach (var billRoom in billRooms)
            if (billRoom.Status.HasValue)
                if (!statusList.Contains(billRoom.Status.Value))
                    statusList.Add(billRoom.Status.Value);
        // With one distinct status, the bill takes it: rooms {2, 2} give 2. With mixed statuses
        // that include 3, the bill becomes 3: {1, 3} gives 3. Any other mix, such as {0, 2}, gives
        // 1. With no rooms, or only null statuses, the list is empty, so the result is also 1.
        if (statusList.Count == 1)
        {
            billInfo.BillState = statusList.First();
        }
        else if (statusList.Contains(3))
        {
            billInfo.BillState = 3;
        }
        else
        {
            billInfo.BillState = 1;
        }

        // The update time is stamped just before saving, and the result of the inherited Update
        // becomes the method's return value.
        billInfo.UpdateTime = DateTime.Now;
        return await Update(billInfo);
    }
}
