using Domain.Model;
using ObdaNo.Domain.Model.Dtos.RoomCardCodeList;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using ObdaNo.Domain.Model.QueryModels.ConsumeServices;
using ObdaNo.Domain.Model.QueryModels.RoomInfo;
using ObdaNo.Domain.Shared;
using ObdaNo.Infrastructure.Repository;

namespace Data.Tests;

/// <summary>
/// The repository queries jobs rest on, each against MariaDB with rows of its own.
/// </summary>
public class RepositoryTests
{
    [Fact]
    public async Task RoomStatusPager_counts_all_filtered_rooms_and_pages_the_list()
    {
        var repo = new RoomInfoRepository(Db.Uow());
        var building = Db.Code();
        var ids = new List<int>();
        async Task Room(int status, int lockType = 1, bool isGate = false) => ids.Add(
            await repo.Add(new RoomInfo { BuildingCode = building, LayerCode = "01", RoomName = building + Db.Code(3), StatusCode = (byte)status, LockType = (byte)lockType, IsGate = isGate }));
        try
        {
            await Room(0);
            await Room(1);
            await Room(1, lockType: 2);
            await Room(3);
            await Room(1, isGate: true);   // gates are never listed
            await Room(1, lockType: 3);    // only card and Bluetooth locks are listed

            var all = await repo.GetRoomStatusDataPager(new RoomStatusQueryModel { BuildingCode = building },
                new PaginationModel { PageNumber = 1, PageSize = 3 }, new SystemConfig());
            Assert.Equal(4, all.Summary.TotalCount);
            Assert.Equal(1, all.Summary.VacantCleanCount);
            Assert.Equal(2, all.Summary.OccupyCount);
            Assert.Equal(1, all.Summary.VacantDirtyCount);
            Assert.Equal(3, all.List.Count);
            Assert.Equal(4, all.AllTotalRecords);
            Assert.Equal(2, all.AllTotalPages);

            var occupied = await repo.GetRoomStatusDataPager(new RoomStatusQueryModel { BuildingCode = building, RoomStatusCode = 1 },
                new PaginationModel { PageNumber = 1, PageSize = 20 }, new SystemConfig());
            Assert.Equal(2, occupied.Summary.TotalCount);
            Assert.Equal(0, occupied.Summary.VacantCleanCount);
            Assert.All(occupied.List, r => Assert.Equal(1, (int)r.sc));
        }
        finally
        {
            await repo.Delete(r => r.BuildingCode == building);
            // the RoomInfo triggers logged each insert and delete for RoomInfoHostedService
            await new RoomInfoLogRepository(Db.Uow()).Delete(l => ids.Contains(l.RoomInfoId));
        }
    }

    [Fact]
    public async Task BillInfos_list_one_row_per_room_and_end_date_takes_the_whole_day()
    {
        var uow = Db.Uow();
        var bills = new BillInfoRepository(uow);
        var billRooms = new BillRoomsRepository(uow);
        var building = Db.Code();
        var billNo = Db.Code(10);
        var day = DateTime.Today.AddDays(-3);
        try
        {
            await bills.Add(new BillInfo { BillNo = billNo, BillState = 1, GuestName = "guest" });
            await billRooms.Add(new BillRooms { BillNo = billNo, BuildingCode = building, RoomName = building + "A", Status = 1, InDate = day.AddHours(23) });
            await billRooms.Add(new BillRooms { BillNo = billNo, BuildingCode = building, RoomName = building + "B", Status = 1, InDate = day.AddDays(1).AddMinutes(30) });
            await billRooms.Add(new BillRooms { BillNo = billNo, BuildingCode = building, RoomName = building + "C", Status = 2, InDate = day });

            var page = await bills.GetBillInfos(new BillInfoQueryModel { BuildingCode = building, Status = -1 },
                new PaginationModel { PageNumber = 1, PageSize = 2 });
            Assert.Equal(3, page!.Rows);
            Assert.Equal(2, page.Datas.Count);

            var checkedInByDay = await bills.GetBillInfos(
                new BillInfoQueryModel { BuildingCode = building, Status = 1, TimeMode = "CheckIn", EndDate = day },
                new PaginationModel { DisablePager = true });
            Assert.Equal([building + "A"], checkedInByDay!.Datas.Select(d => d.RoomName));
        }
        finally
        {
            await billRooms.Delete(r => r.BillNo == billNo);
            await bills.Delete(b => b.BillNo == billNo);
        }
    }

    [Fact]
    public async Task UpdateStatus_derives_the_bill_state_from_its_rooms()
    {
        var uow = Db.Uow();
        var bills = new BillInfoRepository(uow);
        var billRooms = new BillRoomsRepository(uow);
        var billNos = new List<string>();
        async Task<byte?> StateAfter(params byte[] roomStatuses)
        {
            var billNo = Db.Code(10);
            billNos.Add(billNo);
            await bills.Add(new BillInfo { BillNo = billNo, BillState = 0 });
            foreach (var status in roomStatuses)
                await billRooms.Add(new BillRooms { BillNo = billNo, RoomName = Db.Code(), Status = status });
            Assert.True(await bills.UpdateStatus(billNo));
            return (await bills.Single(b => b.BillNo == billNo)).BillState;
        }

        try
        {
            Assert.Equal((byte)2, await StateAfter(2, 2));
            Assert.Equal((byte)3, await StateAfter(2, 3));
            Assert.Equal((byte)1, await StateAfter(0, 2));
            Assert.False(await bills.UpdateStatus(Db.Code(10)));
        }
        finally
        {
            await billRooms.Delete(r => billNos.Contains(r.BillNo));
            await bills.Delete(b => billNos.Contains(b.BillNo));
        }
    }

    [Fact]
    public async Task ConsumeRecords_join_each_record_to_its_own_order_only()
    {
        var uow = Db.Uow();
        var cardCode = Db.Code(8);
        var autoCode = Db.Number();
        byte breakfast = (byte)Random.Shared.Next(100, 175), dinner = (byte)(breakfast + 80);
        var makeCards = new MakeCardRecordRepository(uow);
        var types = new CardConsumeTypeRepository(uow);
        var orders = new CardConsumeOrdersRepository(uow);
        var records = new CardConsumeRecordsRepository(uow);
        var typeIds = new List<int>();
        try
        {
            await makeCards.Add(new MakeCardRecord { AutoCode = autoCode, CardTypeCode = 1, CardCode = cardCode, UserName = "guest", RoomName = "R1" });
            typeIds.Add(await types.Add(new CardConsumeType { TypeCode = breakfast, ConsumeName = "breakfast" }));
            typeIds.Add(await types.Add(new CardConsumeType { TypeCode = dinner, ConsumeName = "dinner" }));
            await orders.Add(new CardConsumeOrders { AutoCode = autoCode, TypeCode = breakfast, OrderTimes = 3, LeftTimes = 2 });
            await orders.Add(new CardConsumeOrders { AutoCode = autoCode, TypeCode = dinner, OrderTimes = 3, LeftTimes = 1 });
            await records.Add(new CardConsumeRecords { AutoCode = autoCode, TypeCode = breakfast, SeqNo = 1, ConsumeCount = 1, ConsumeDateTime = DateTime.Now });
            await records.Add(new CardConsumeRecords { AutoCode = autoCode, TypeCode = dinner, SeqNo = 1, ConsumeCount = 1, ConsumeDateTime = DateTime.Now });
            await records.Add(new CardConsumeRecords { AutoCode = autoCode, TypeCode = dinner, SeqNo = 2, ConsumeCount = 1, ConsumeDateTime = DateTime.Now });

            var query = new ConsumeRecordQueryModel { CardCode = cardCode, StartDate = DateTime.Today, EndDate = DateTime.Today };
            var all = await orders.GetConsumeRecord(query, new PaginationModel { DisablePager = true });
            Assert.Equal(3, all.Rows);
            Assert.Equal(["breakfast", "dinner", "dinner"], all.Datas.Select(d => d.ConsumeName).Order());

            query.TypeCode = dinner;
            var dinners = await orders.GetConsumeRecord(query, new PaginationModel { PageNumber = 1, PageSize = 1 });
            Assert.Equal(2, dinners.Rows);
            Assert.Equal(2, dinners.Datas.Single().SeqNo);
        }
        finally
        {
            await records.Delete(r => r.AutoCode == autoCode);
            await orders.Delete(o => o.AutoCode == autoCode);
            await types.Delete(t => typeIds.Contains(t.Id));
            await makeCards.Delete(m => m.AutoCode == autoCode);
        }
    }

    [Fact]
    public async Task CheckedInConsumeSummary_adds_up_orders_of_cards_still_checked_in()
    {
        var uow = Db.Uow();
        byte typeCode = (byte)Random.Shared.Next(100, 255);
        var cards = new CardStateRepository(uow);
        var makeCards = new MakeCardRecordRepository(uow);
        var orders = new CardConsumeOrdersRepository(uow);
        var autoCodes = new List<int>();
        async Task Card(int state, int ordered, int left)
        {
            var autoCode = Db.Number();
            autoCodes.Add(autoCode);
            await cards.Add(new CardState { CardCode = Db.Code(8), State = state, LastMakeCardAutoCode = autoCode });
            await makeCards.Add(new MakeCardRecord { AutoCode = autoCode, CardTypeCode = 1 });
            await orders.Add(new CardConsumeOrders { AutoCode = autoCode, TypeCode = typeCode, OrderTimes = ordered, LeftTimes = left });
        }
        try
        {
            await Card(1, 10, 7);
            await Card(1, 4, 4);
            await Card(0, 5, 0);   // a returned card no longer counts

            var summary = await orders.GetCheckedInConsumeOrderDetailSummary(new CardConsumeType { TypeCode = typeCode });
            Assert.Equal(typeCode, summary.TypeCode);
            Assert.Equal(14, summary.OrderTimes);
            Assert.Equal(3, summary.ConsumeTimes);
            Assert.Equal(11, summary.LeftTimes);
        }
        finally
        {
            await orders.Delete(o => autoCodes.Contains(o.AutoCode));
            await makeCards.Delete(m => autoCodes.Contains(m.AutoCode));
            await cards.Delete(c => autoCodes.Contains(c.LastMakeCardAutoCode.Value));
        }
    }

    [Fact]
    public async Task GetPower_needs_the_function_enabled_and_never_returns_null()
    {
        var uow = Db.Uow();
        var functions = new SysFunctionsRepository(uow);
        var powers = new SysOperatorPowerRepository(uow);
        var funcId = Random.Shared.Next(10_000, int.MaxValue);
        var operatorId = Db.Code();
        var function = new ObdaNo.Domain.Model.Entities.SysFunctions { FuncID = funcId, FuncName = "test", Enabled = true };
        try
        {
            function.Id = await functions.Add(function);
            await powers.Add(new SysOperatorPower { OperatorID = operatorId, FuncID = funcId });

            Assert.Equal(operatorId, (await powers.GetPower(operatorId, funcId)).OperatorID);

            function.Enabled = false;
            await functions.Update(function);
            var refused = await powers.GetPower(operatorId, funcId);
            Assert.NotNull(refused);
            Assert.Null(refused.OperatorID);
        }
        finally
        {
            await powers.Delete(p => p.OperatorID == operatorId);
            await functions.Delete(f => f.FuncID == funcId);
        }
    }

    [Fact]
    public async Task RoomCardList_reads_a_rooms_cards_through_parameters_by_card_state()
    {
        var uow = Db.Uow();
        var building = Db.Code();
        var layer = "0'1";   // a quote in a value: the SQL takes it as a parameter
        var list = new RoomCardCodeListRepository(uow);
        var cards = new CardStateRepository(uow);
        var makeCards = new MakeCardRecordRepository(uow);
        var autoCodes = new List<int>();
        async Task<string> Card(int state, bool planOrder)
        {
            var cardCode = Db.Code(8);
            var autoCode = Db.Number();
            autoCodes.Add(autoCode);
            await list.Add(new RoomCardCodeList { BuildingCode = building, LayerCode = layer, RoomCode = "01", SubRoomCode = "0", CardCode = cardCode });
            await cards.Add(new CardState { CardCode = cardCode, State = state, LastMakeCardAutoCode = autoCode });
            await makeCards.Add(new MakeCardRecord { AutoCode = autoCode, CardTypeCode = 1, IsPlanOrder = planOrder });
            return cardCode;
        }
        try
        {
            var inRoom = await Card(1, false);
            var planned = await Card(1, true);
            await Card(0, false);   // returned

            async Task<string[]> Read(int cardState) =>
                (await list.GetCardList(new GetRoomCardDto { BuildingCode = building, LayerCode = layer, RoomCode = "01", SubRoomCode = "0", CardState = cardState }))
                .Select(c => c.CardCode).Order().ToArray();
            Assert.Equal(new[] { inRoom, planned }.Order(), await Read(0));
            Assert.Equal([inRoom], await Read(1));
            Assert.Equal([planned], await Read(2));
        }
        finally
        {
            await list.Delete(l => l.BuildingCode == building);
            await cards.Delete(c => autoCodes.Contains(c.LastMakeCardAutoCode.Value));
            await makeCards.Delete(m => autoCodes.Contains(m.AutoCode));
        }
    }

    [Fact]
    public async Task Nested_transaction_is_undone_when_the_outermost_rolls_back()
    {
        var uow = Db.Uow();
        var areas = new AreaInfoRepository(uow);
        var codes = new List<int> { Db.Number(), Db.Number(), Db.Number() };
        using (var outer = uow.BeginTran())
        {
            await areas.Add(new AreaInfo { AreaCode = codes[0], AreaName = "outer" });
            using (var inner = uow.BeginTran(true))
            {
                await areas.Add(new AreaInfo { AreaCode = codes[1], AreaName = "inner" });
                inner.CommitTran();
            }
            var joined = uow.BeginTran(false);   // runs inside the caller's transaction
            await areas.Add(new AreaInfo { AreaCode = codes[2], AreaName = "joined" });
            joined.CommitTran(false);
            Assert.Equal(3, (await areas.Query(a => codes.Contains(a.AreaCode))).Count);
            outer.RollbackTran();
        }
        Assert.False(await areas.Any(a => codes.Contains(a.AreaCode)));
    }
}
