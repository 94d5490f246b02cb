using Microsoft.Extensions.DependencyInjection;
using Domain.Shared.Const;
using Domain.Shared.Enums;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Dtos.CardStates;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;

// LastBillNoServices.GetBillNo reads, adds one and writes back without a lock, so check-ins running side by side
// can be handed the same bill number: the tests of this project check in one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cards.Tests;

/// <summary>Rooms of a building of its own per test, and the check-in DTO the client (ObdaNo.Shared IssueGuestCardViewModel) fills.</summary>
internal static class Hotel
{
    public static async Task<List<RoomInfo>> NewRooms(AsyncServiceScope scope, int count)
    {
        var building = "T" + Host.Code(7);
        var rooms = new List<RoomInfo>();
        for (var i = 1; i <= count; i++)
        {
            var room = new RoomInfo
            {
                BuildingCode = building, LayerCode = "1", RoomCode = i.ToString(), SubRoomCode = "0", RoomName = building + "-" + i,
                LockNo = $"001.001.{i:00000}", LockType = (byte)RoomInfoLockType.CardLock, IsGate = false, StatusCode = 0, CurrCardCount = 0, MaxCardCount = 4,
            };
            room.Id = await scope.Get<IRoomInfoServices>().Add(room);
            rooms.Add(room);
        }
        return rooms;
    }

    public static string Card() => Host.Code(8);

    public static IssueGuestCardDto CheckIn(RoomInfo room, string cardCode, IssueGuestCardMode mode = IssueGuestCardMode.Normal, string billNo = "", int autoCode = 0, int days = 1) => new()
    {
        IssueGuestCardMode = mode,
        BillInfo = new BillInfo { BillNo = billNo, GuestName = "Guest " + room.RoomName, CheckInTypeCode = CheckInTypeCode.Individual_Guest },
        BillRoom = new BillRoomDto
        {
            BuildingCode = room.BuildingCode, LayerCode = room.LayerCode, RoomCode = room.RoomCode, SubRoomCode = room.SubRoomCode, RoomName = room.RoomName,
            LockNo = room.LockNo, InDate = DateTime.Today.AddHours(12), PlanOutDate = DateTime.Today.AddDays(days).AddHours(12), KeyType = "N", Price = 100,
        },
        CurrentCardInfo = new CardInfoDto { CardCode = cardCode, AutoCode = autoCode },
    };

    public static async Task<RoomInfo> Room(AsyncServiceScope scope, RoomInfo room) => (await scope.Get<IRoomInfoServices>().Single(r => r.Id == room.Id))!;
}
