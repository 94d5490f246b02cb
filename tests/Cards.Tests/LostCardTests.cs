using Microsoft.Extensions.DependencyInjection;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.Model.Entities;

namespace Cards.Tests;

public class LostCardTests
{
    /// <summary>The record the client (ObdaNo.Shared LostCardViewModel / CancelLostCardViewModel) saves with the card the encoder made.</summary>
    private static MakeCardRecord Marker(RoomInfo room, string lostCard, int autoCode, byte type) => new()
    {
        CardCode = Hotel.Card(), CardTypeCode = type, CardType = type == 7 ? "LOST_CARD" : "UN_LOST_CARD", UserID = "Admin", UserName = "Admin",
        ReplaceNo = 0, BuildingCode = room.BuildingCode, LayerList = room.LayerCode, RoomCode = room.RoomCode, SubRoomCode = room.SubRoomCode,
        RoomName = room.RoomName, LockNoList = room.LockNo, LostCardCode = lostCard, IDDate = autoCode,
    };

    [Fact]
    public async Task A_lost_card_is_marked_and_its_loss_cancelled()
    {
        await using var admin = Host.As("Admin");
        var room = (await Hotel.NewRooms(admin, 1))[0];
        var cards = new[] { Hotel.Card(), Hotel.Card() };
        var records = admin.Get<IMakeCardRecordServices>();
        var checkIn = (await records.IssueGuestCard(Hotel.CheckIn(room, cards[0]))).Data!;
        Assert.True((await records.IssueGuestCard(Hotel.CheckIn(room, cards[1], billNo: checkIn.BillNo))).Succeeded);

        var lost = await records.AddMakeLostCardRecord(Marker(room, cards[0], checkIn.AutoCode, 7));
        Assert.True(lost.Succeeded, lost.Errors);
        var states = admin.Get<ICardStateServices>();
        Assert.Equal(2, (await states.Single(c => c.CardCode == cards[0])).State);
        Assert.NotNull((await records.Single(m => m.AutoCode == checkIn.AutoCode)).LostCardDate);
        Assert.Equal(((byte?)1, (int?)1), ((await Hotel.Room(admin, room)).StatusCode, (await Hotel.Room(admin, room)).CurrCardCount));
        // only lost cards may be deleted from the card list: the other card is still in use
        Assert.False((await states.DeleteByCardCode(cards[1])).Succeeded);

        var unlost = await records.AddMakeUnLostCardRecord(Marker(room, cards[0], checkIn.AutoCode, 8));
        Assert.True(unlost.Succeeded, unlost.Errors);
        Assert.Equal(1, (await states.Single(c => c.CardCode == cards[0])).State);
        Assert.Null((await records.Single(m => m.AutoCode == checkIn.AutoCode)).LostCardDate);
        Assert.Equal(2, (await Hotel.Room(admin, room)).CurrCardCount);
    }
}
