using Microsoft.Extensions.DependencyInjection;
using ObdaNo.Application.Contracts;
using ObdaNo.Application.Contracts.Dtos.MakeCardRecord;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Entities;

namespace Cards.Tests;

public class CheckOutTests
{
    private static ReturnCardDto Return(string card) => new() { CardCode = card, CardState = 0, IsCardOperate = true, SetUserStateLeaved = true, UpdateUserState = true };

    [Fact]
    public async Task Returning_the_last_card_checks_out_and_frees_the_room()
    {
        await using var admin = Host.As("Admin");
        var room = (await Hotel.NewRooms(admin, 1))[0];
        var cards = new[] { Hotel.Card(), Hotel.Card() };
        var records = admin.Get<IMakeCardRecordServices>();
        var checkIn = (await records.IssueGuestCard(Hotel.CheckIn(room, cards[0]))).Data!;
        Assert.True((await records.IssueGuestCard(Hotel.CheckIn(room, cards[1], billNo: checkIn.BillNo))).Succeeded);
        Assert.Equal(2, (await Hotel.Room(admin, room)).CurrCardCount);

        Assert.Equal(checkIn.AutoCode, (await records.ReturnCard(Return(cards[0]))).Data);
        Assert.Equal(((byte?)1, (int?)1), ((await Hotel.Room(admin, room)).StatusCode, (await Hotel.Room(admin, room)).CurrCardCount));

        Assert.True((await records.ReturnCard(Return(cards[1]))).Succeeded);
        var freed = await Hotel.Room(admin, room);
        Assert.NotEqual((byte?)1, freed.StatusCode);
        Assert.Equal((0, (string?)null), (freed.CurrCardCount, freed.BillNo));
        Assert.All(await records.Query(m => m.BillNo == checkIn.BillNo), m => Assert.NotNull(m.ReturnCardDate));
        Assert.Equal(0, (await admin.Get<ICardStateServices>().Single(c => c.CardCode == cards[1])).State);
        Assert.Equal((byte?)2, (await admin.Get<IBillInfoServices>().ReadByBillNo(checkIn.BillNo)).Data!.BillState);
    }

    [Fact]
    public async Task A_check_out_without_card_closes_the_cards_and_frees_the_rooms()
    {
        await using var admin = Host.As("Admin");
        var rooms = await Hotel.NewRooms(admin, 3);
        var records = admin.Get<IMakeCardRecordServices>();
        var card = Hotel.Card();
        var checkIn = (await records.IssueGuestCard(Hotel.CheckIn(rooms[0], card))).Data!;
        var noCard = Hotel.CheckIn(rooms[1], "", billNo: checkIn.BillNo);
        Assert.True((await records.NoIssueGuestCard(new NoIssueGuestCardDto { BillInfo = noCard.BillInfo, BillRoom = noCard.BillRoom })).Succeeded);
        Assert.True((await records.IssueGuestCard(Hotel.CheckIn(rooms[2], Hotel.Card(), billNo: checkIn.BillNo))).Succeeded);
        Assert.Equal((byte?)1, (await Hotel.Room(admin, rooms[1])).StatusCode);

        // the room status board sends the bill room of the selected room as GetBillRooms gave it
        foreach (var room in rooms.Take(2))
        {
            var billRoom = (await admin.Get<IBillRoomsServices>().GetBillRooms(checkIn.BillNo)).Data!.Single(b => b.RoomName == room.RoomName);
            var result = await records.CheckOutBillRoomWithOutCard(billRoom);
            Assert.True(result.Succeeded, result.Errors);
            Assert.NotEqual((byte?)1, (await Hotel.Room(admin, room)).StatusCode);
        }
        Assert.Equal((byte?)1, (await Hotel.Room(admin, rooms[2])).StatusCode);
        Assert.NotNull((await records.Single(m => m.AutoCode == checkIn.AutoCode)).LostOrderDate);
        Assert.Equal(4, (await admin.Get<ICardStateServices>().Single(c => c.CardCode == card)).State);
        var withoutCard = (await admin.Get<IBillRoomsServices>().GetBillRoom(checkIn.BillNo, rooms[1].RoomName)).Data!;
        Assert.Equal(((byte?)2, (int?)1), (withoutCard.Status, withoutCard.CheckOutWithOutCard));
        Assert.Equal((byte?)1, (await admin.Get<IBillInfoServices>().ReadByBillNo(checkIn.BillNo)).Data!.BillState);
    }

    [Fact]
    public async Task A_room_never_checked_in_has_no_bill_to_check_out()
    {
        await using var admin = Host.As("Admin");
        var room = (await Hotel.NewRooms(admin, 1))[0];
        var result = await admin.Get<IMakeCardRecordServices>().CheckOutBillRoomWithOutCard(new BillRoomDto { RoomName = room.RoomName });
        Assert.False(result.Succeeded);
    }
}
