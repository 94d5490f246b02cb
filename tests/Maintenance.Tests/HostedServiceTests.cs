using System.Collections.Concurrent;
using Microsoft.AspNetCore.SignalR.Client;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;

namespace Maintenance.Tests;

public class HostedServiceTests
{
    private static RoomInfo Room(byte status) => new()
    {
        BuildingCode = "9", LayerCode = "9", RoomCode = Host.Code(5), SubRoomCode = "0", RoomName = "M" + Host.Code(), StatusCode = status,
    };

    [Fact]
    public async Task RoomInfoHostedService_pushes_a_room_change_to_a_client_of_ServerHub()
    {
        await using var admin = Host.As("Admin");
        var received = new ConcurrentBag<RoomInfoLog>();
        await using var connection = new HubConnectionBuilder().WithUrl(Host.Url + "/ServerHub").Build();
        connection.On<RoomInfoLog>("OnRoomInfoChanged", received.Add);
        await connection.StartAsync();

        var roomId = await admin.Get<IRoomInfoServices>().Add(Room(0));

        Assert.True(await Host.Eventually(() => Task.FromResult(received.Any(l => l.RoomInfoId == roomId && l.Action == "C")), 15));
        var logs = admin.Get<IRoomInfoLogServices>();
        Assert.True(await Host.Eventually(async () => (await logs.Query(l => l.RoomInfoId == roomId)).All(l => l.IsProcess), 5));
    }

    [Fact]
    public async Task The_vacant_clean_job_cleans_a_dirty_room_once_the_delay_after_check_out_passed()
    {
        await using var admin = Host.As("Admin");
        admin.Get<SystemConfig>().System_DelayTimeToEmpty = 5;
        var rooms = admin.Get<IRoomInfoServices>();
        var due = Room(3);
        due.LastCheckOutDate = DateTime.Now.AddMinutes(-6);
        var notYet = Room(3);
        notYet.LastCheckOutDate = DateTime.Now.AddMinutes(-4);
        var dueId = await rooms.Add(due);
        var notYetId = await rooms.Add(notYet);

        Assert.True(await Host.Eventually(async () => (await rooms.QueryById(dueId)).StatusCode == 0, 15));
        Assert.Equal((byte)3, (await rooms.QueryById(notYetId)).StatusCode);
    }

    [Fact]
    public async Task The_check_out_job_checks_out_a_room_whose_check_out_time_passed_only_when_auto_check_out_is_on()
    {
        await using var admin = Host.As("Admin");
        var config = admin.Get<SystemConfig>();
        config.System_DelayTimeToEmpty = 30;
        config.System_EnableAutoCheckOut = false;
        var rooms = admin.Get<IRoomInfoServices>();
        var room = Room(1);
        room.BillNo = "B" + Host.Code(8);
        room.CheckOutDate = DateTime.Now.AddMinutes(-1);
        await admin.Get<IBillInfoServices>().Add(new BillInfo { BillNo = room.BillNo, BillState = 0 });
        await admin.Get<IBillRoomsServices>().Add(new BillRooms
        {
            BillNo = room.BillNo, BuildingCode = room.BuildingCode, LayerCode = room.LayerCode, RoomCode = room.RoomCode,
            SubRoomCode = room.SubRoomCode, RoomName = room.RoomName,
        });
        var roomId = await rooms.Add(room);

        // Off: the overdue room is only stamped once (UpdateTime past its check-out time) and stays occupied.
        Assert.True(await Host.Eventually(async () => (await rooms.QueryById(roomId)).UpdateTime > room.CheckOutDate, 15));
        Assert.Equal(room.BillNo, (await rooms.QueryById(roomId)).BillNo);

        config.System_EnableAutoCheckOut = true;
        Assert.True(await Host.Eventually(async () => (await rooms.QueryById(roomId)).BillNo == null, 15));
        var checkedOut = await rooms.QueryById(roomId);
        Assert.Equal((byte)3, checkedOut.StatusCode);
        Assert.Null(checkedOut.CheckOutDate);
        Assert.NotNull(checkedOut.LastCheckOutDate);
        config.System_EnableAutoCheckOut = false;
    }
}
