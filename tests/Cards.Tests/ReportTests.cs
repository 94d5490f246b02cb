using Microsoft.Extensions.DependencyInjection;
using Domain.Model;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.Model.Models.QueryReports;

namespace Cards.Tests;

public class ReportTests
{
    [Fact]
    public async Task Report_queries_return_the_rows_just_made_filtered_by_their_dates()
    {
        await using var admin = Host.As("Admin");
        var rooms = await Hotel.NewRooms(admin, 2);
        var records = admin.Get<IMakeCardRecordServices>();
        var checkIn = (await records.IssueGuestCard(Hotel.CheckIn(rooms[0], Hotel.Card()))).Data!;
        Assert.True((await records.IssueGuestCard(Hotel.CheckIn(rooms[1], Hotel.Card(), billNo: checkIn.BillNo))).Succeeded);
        var building = rooms[0].BuildingCode;

        async Task<int> MakeCardRows(DateTime day) => (await records.GetMakeCardRecord(new QueryDto<MakeCardRecordQueryModel>(
            new MakeCardRecordQueryModel { RoomName = building, StartDate = day, EndDate = day }, new PaginationModel()))).Data!.Rows;
        Assert.Equal(2, await MakeCardRows(DateTime.Today));
        Assert.Equal(0, await MakeCardRows(DateTime.Today.AddDays(-1)));

        async Task<List<string?>> Bills(DateTime day) => (await admin.Get<IBillInfoServices>().GetBillInfos(new QueryDto<BillInfoQueryModel>(
            new BillInfoQueryModel { BuildingCode = building, Status = -1, TimeMode = "CheckIn", StartDate = day, EndDate = day }, new PaginationModel()))).Data!.Datas.Select(b => b.BillNo).ToList();
        Assert.Equal([checkIn.BillNo, checkIn.BillNo], await Bills(DateTime.Today));
        Assert.Empty(await Bills(DateTime.Today.AddDays(1)));
    }

    [Fact]
    public async Task The_long_rent_warning_lists_stays_ending_within_the_set_days()
    {
        await using var admin = Host.As("Admin");
        var rooms = await Hotel.NewRooms(admin, 2);
        var records = admin.Get<IMakeCardRecordServices>();
        var checkIn = (await records.IssueGuestCard(Hotel.CheckIn(rooms[0], Hotel.Card(), days: 3))).Data!;
        Assert.True((await records.IssueGuestCard(Hotel.CheckIn(rooms[1], Hotel.Card(), billNo: checkIn.BillNo, days: 60))).Succeeded);

        // System_EarlyWarningLongRentingDays: 15 by default
        var warned = (await admin.Get<IBillInfoServices>().GetEarlyWarningBillInfos(new BillInfoQueryModel { BuildingCode = rooms[0].BuildingCode })).Data!;
        var row = Assert.Single(warned);
        Assert.Equal((rooms[0].RoomName, 3), (row.RoomName, row.RemainingDays));
    }
}
