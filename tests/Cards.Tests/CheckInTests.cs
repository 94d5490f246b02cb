using Microsoft.Extensions.DependencyInjection;
using Domain.Model;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.QueryModels.RoomInfo;
using ObdaNo.Domain.Shared;

namespace Cards.Tests;

public class CheckInTests
{
    [Fact]
    public async Task A_check_in_issues_guest_card_records_and_a_bill_and_the_rooms_turn_occupied_on_the_board()
    {
        await using var admin = Host.As("Admin");
        var rooms = await Hotel.NewRooms(admin, 3);
        var cards = new[] { Hotel.Card(), Hotel.Card() };
        var records = admin.Get<IMakeCardRecordServices>();

        var first = await records.IssueGuestCard(Hotel.CheckIn(rooms[0], cards[0]));
        Assert.True(first.Succeeded, first.Errors);
        // the client adds the next room to the bill the first save returned
        var second = await records.IssueGuestCard(Hotel.CheckIn(rooms[1], cards[1], billNo: first.Data!.BillNo));
        Assert.True(second.Succeeded, second.Errors);
        Assert.Equal(first.Data.BillNo, second.Data!.BillNo);

        var record = await records.Single(m => m.AutoCode == first.Data.AutoCode);
        Assert.Equal((cards[0], (byte?)1, rooms[0].RoomName, first.Data.BillNo), (record.CardCode, record.CardTypeCode, record.RoomName, record.BillNo));
        Assert.Equal(1, (await admin.Get<ICardStateServices>().Single(c => c.CardCode == cards[1])).State);
        Assert.True((await admin.Get<IBillInfoServices>().ReadByBillNo(first.Data.BillNo)).Succeeded);
        var billRooms = (await admin.Get<IBillRoomsServices>().GetBillRooms(first.Data.BillNo)).Data!;
        Assert.Equal([rooms[0].RoomName, rooms[1].RoomName], billRooms.Select(b => b.RoomName).Order());

        var board = await admin.Get<IRoomInfoServices>().GetRoomStatusData(new GetRoomStatusDto { BuildingCode = rooms[0].BuildingCode });
        Assert.Equal([(byte?)1, 1, 0], board.Data!.OrderBy(r => r.RoomName).Select(r => r.RoomStatusCode));
        var pager = admin.Get<IRoomInfoServices>();
        var all = (await pager.GetRoomStatusDataPager(new QueryDto<RoomStatusQueryModel>(new RoomStatusQueryModel { BuildingCode = rooms[0].BuildingCode }, new PaginationModel()))).Data!;
        Assert.Equal((3, 2, 1), (all.Summary.AllStatusCount, all.Summary.OccupyCount, all.Summary.VacantCleanCount));
        var occupied = (await pager.GetRoomStatusDataPager(new QueryDto<RoomStatusQueryModel>(
            new RoomStatusQueryModel { BuildingCode = rooms[0].BuildingCode, RoomStatusCode = 1 }, new PaginationModel()))).Data!;
        Assert.Equal(2, occupied.AllTotalRecords);
        Assert.All(occupied.List, r => Assert.Equal(first.Data.BillNo, r.BillNo));
    }

    [Fact]
    public async Task An_occupied_room_is_refused_a_change_to_maintenance_and_stays_occupied()
    {
        await using var admin = Host.As("Admin");
        var rooms = await Hotel.NewRooms(admin, 2);
        Assert.True((await admin.Get<IMakeCardRecordServices>().IssueGuestCard(Hotel.CheckIn(rooms[0], Hotel.Card()))).Succeeded);

        var roomInfos = admin.Get<IRoomInfoServices>();
        Assert.False((await roomInfos.ChangeToMaintaining(rooms[0].RoomName)).Succeeded);
        Assert.True((await roomInfos.ChangeToMaintaining(rooms[1].RoomName)).Succeeded);
        Assert.Equal(new byte?[] { 1, 2 }, new[] { (await Hotel.Room(admin, rooms[0])).StatusCode, (await Hotel.Room(admin, rooms[1])).StatusCode });
    }

    [Fact]
    public async Task Extending_the_stay_and_changing_room_update_the_bill()
    {
        await using var admin = Host.As("Admin");
        var rooms = await Hotel.NewRooms(admin, 2);
        var card = Hotel.Card();
        var records = admin.Get<IMakeCardRecordServices>();
        var checkIn = (await records.IssueGuestCard(Hotel.CheckIn(rooms[0], card))).Data!;

        var extended = await records.IssueGuestCard(Hotel.CheckIn(rooms[0], card, IssueGuestCardMode.CHANGE_TIME, checkIn.BillNo, checkIn.AutoCode, days: 3));
        Assert.True(extended.Succeeded, extended.Errors);
        Assert.Equal(checkIn.AutoCode, extended.Data!.AutoCode);
        var threeDays = DateTime.Today.AddDays(3).AddHours(12);
        var billRoom = (await admin.Get<IBillRoomsServices>().GetBillRoom(checkIn.BillNo, rooms[0].RoomName)).Data!;
        Assert.Equal(threeDays, billRoom.PlanOutDate);
        Assert.Equal(threeDays, (await Hotel.Room(admin, rooms[0])).CheckOutDate);
        Assert.Equal(threeDays, (await records.Single(m => m.AutoCode == checkIn.AutoCode)).CheckOutDate);

        var moved = await records.IssueGuestCard(Hotel.CheckIn(rooms[1], card, IssueGuestCardMode.CHANGE_ROOM, checkIn.BillNo, checkIn.AutoCode, days: 3));
        Assert.True(moved.Succeeded, moved.Errors);
        var billRooms = (await admin.Get<IBillRoomsServices>().GetBillRooms(checkIn.BillNo)).Data!.ToDictionary(b => b.RoomName!);
        Assert.Equal((byte?)2, billRooms[rooms[0].RoomName].Status);
        Assert.Equal((byte?)0, billRooms[rooms[1].RoomName].Status);
        Assert.NotEqual((byte?)1, (await Hotel.Room(admin, rooms[0])).StatusCode);
        var newRoom = await Hotel.Room(admin, rooms[1]);
        Assert.Equal(((byte?)1, (int?)1, checkIn.BillNo), (newRoom.StatusCode, newRoom.CurrCardCount, newRoom.BillNo));
        Assert.NotNull((await records.Single(m => m.AutoCode == checkIn.AutoCode)).ReturnCardDate);
    }
    [Fact]
    public async Task A_pre_booked_check_in_leaves_the_rooms_vacant_until_it_is_confirmed()
    {
        await using var admin = Host.As("Admin");
        var rooms = await Hotel.NewRooms(admin, 2);
        var records = admin.Get<IMakeCardRecordServices>();
        var billNo = "";
        foreach (var room in rooms)
        {
            var plan = Hotel.CheckIn(room, Hotel.Card(), billNo: billNo);
            plan.BillInfo.BillState = 3;
            plan.BillRoom.IsPlanOrder = true;
            var issued = await records.IssueGuestCard(plan);
            Assert.True(issued.Succeeded, issued.Errors);
            billNo = issued.Data!.BillNo;
        }
        var planned = await Hotel.Room(admin, rooms[0]);
        Assert.Equal(((byte?)0, (int?)1, DateTime.Today.AddHours(12)), (planned.StatusCode, planned.PlanMakeCardCount, planned.PlanCheckInDate));

        var toConfirm = rooms.Select(r => new BillRoomDto { BillNo = billNo, RoomName = r.RoomName }).ToList();
        var confirmed = await admin.Get<IBillRoomsServices>().ConfirmCheckIn(toConfirm);
        Assert.True(confirmed.Succeeded, confirmed.Errors);
        var live = await Hotel.Room(admin, rooms[1]);
        Assert.Equal(((byte?)1, (int?)1, (int?)0, billNo), (live.StatusCode, live.CurrCardCount, live.PlanMakeCardCount, live.BillNo));
        Assert.All(await records.Query(m => m.BillNo == billNo), m => Assert.False(m.IsPlanOrder));
        // a second confirm finds the rooms occupied
        Assert.False((await admin.Get<IBillRoomsServices>().ConfirmCheckIn(toConfirm)).Succeeded);
    }
}
