using Microsoft.Extensions.DependencyInjection;
using Domain.Model;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.Model.Dtos.ConsumeServices;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.QueryModels.ConsumeServices;

namespace Cards.Tests;

public class ConsumeTests
{
    [Fact]
    public async Task Consumption_registered_on_a_card_appears_in_its_history()
    {
        await using var admin = Host.As("Admin");
        var types = admin.Get<ICardConsumeTypeServices>();
        var type = new CardConsumeType { ConsumeName = "Breakfast " + Host.Code(), DefaultAmount = 1, Enabled = true };
        var typeId = await types.Create(type);
        Assert.True(typeId.Succeeded, typeId.Errors);
        try
        {
            var rooms = await Hotel.NewRooms(admin, 2);
            var cards = new[] { Hotel.Card(), Hotel.Card() };
            foreach (var (room, card) in rooms.Zip(cards))
            {
                var checkIn = Hotel.CheckIn(room, card);
                checkIn.IncludeConsumeOrderIsChecked = true;
                checkIn.ConsumeOrderTimes = [new ConsumeOrderTimesDto { TypeCode = type.TypeCode, OrderTimes = 2, LeftTimes = 2 }];
                var issued = await admin.Get<IMakeCardRecordServices>().IssueGuestCard(checkIn);
                Assert.True(issued.Succeeded, issued.Errors);
            }

            var orders = admin.Get<ICardConsumeOrdersServices>();
            var detail = (await orders.GetConsumeOrderDetailByCard(new CardState { CardCode = cards[0] })).Data!.Single(d => d.TypeCode == type.TypeCode);
            Assert.Equal(2, detail.LeftTimes);
            var added = await orders.AddConsumeRecord(detail);
            Assert.True(added.Succeeded, added.Errors);

            var history = await orders.GetConsumeRecord(new QueryDto<ConsumeRecordQueryModel>(
                new ConsumeRecordQueryModel { CardCode = cards[0], TypeCode = type.TypeCode, StartDate = DateTime.Today, EndDate = DateTime.Today }, new PaginationModel()));
            var row = Assert.Single(history.Data!.Datas);
            Assert.Equal((rooms[0].RoomName, 1), (row.RoomName, row.SeqNo));
            Assert.Single((await orders.GetTodayConsumeRecord(detail)).Data!);
            Assert.Equal(1, (await orders.GetConsumeOrderDetailByOrderNo(detail.AutoCode)).Data!.Single().LeftTimes);
            var other = await orders.GetConsumeRecord(new QueryDto<ConsumeRecordQueryModel>(
                new ConsumeRecordQueryModel { CardCode = cards[1], StartDate = DateTime.Today, EndDate = DateTime.Today }, new PaginationModel()));
            Assert.Empty(other.Data!.Datas);

            // the last use left is taken once
            Assert.True((await orders.AddConsumeRecord(detail)).Succeeded);
            Assert.False((await orders.AddConsumeRecord(detail)).Succeeded);
            Assert.Equal(0, (await orders.GetConsumeOrderDetailByOrderNo(detail.AutoCode)).Data!.Single().LeftTimes);

            // a type the card has no order for is refused
            var refused = await orders.AddConsumeRecord(new ConsumeOrderDetailDto { AutoCode = detail.AutoCode, TypeCode = (byte)(type.TypeCode + 1) });
            Assert.False(refused.Succeeded);
        }
        finally
        {
            // type codes are one byte: give this one back (a type with orders can't be deleted)
            await admin.Get<ICardConsumeRecordsServices>().Delete(r => r.TypeCode == type.TypeCode);
            await admin.Get<ICardConsumeOrdersServices>().Delete(o => o.TypeCode == type.TypeCode);
            Assert.True((await types.Delete(typeId.Data)).Succeeded);
        }
    }
}
