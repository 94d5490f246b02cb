using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading.Channels;
using Microsoft.AspNetCore.SignalR.Client;

namespace Server.Web.Tests;

/// <summary>The Service over HTTP and SignalR, with the URLs, headers and bodies the WPF client sends.</summary>
public class ServiceTests(ServiceHost host) : IClassFixture<ServiceHost>
{
    /// <summary>Admin creates an operator (Employees Create) and ticks its rights.</summary>
    private async Task<string> CreateOperator(string password)
    {
        using var admin = host.Client("Admin");
        var empId = "W" + Api.Code();
        await admin.Ok("/Api/Employees/Create", new { EmpID = empId, EmpName = "Web " + empId, OptPSW = password });
        await Grant(empId);
        return empId;
    }

    /// <summary>Admin ticks every right of the operator, buildings included (Employees GetAccess, UpdateAccess).</summary>
    private async Task Grant(string empId)
    {
        using var admin = host.Client("Admin");
        var access = (await admin.Ok("/Api/Employees/GetAccess", new { EmpID = empId }))!;
        var buildings = access["BuildingAccess"]!.AsArray();
        var consumeTypes = access["CardConsumeTypeAccess"]!.AsArray();
        foreach (var row in buildings.Concat(consumeTypes))
        {
            row!["IsChecked"] = true;
        }
        foreach (var row in access["SysFunctionsAccess"]!.AsArray())
        {
            // As UpdateAccess demands: 48/49/51 only with a consume type, 12 only with a building.
            row!["IsChecked"] = row["FuncID"]!.GetValue<int>() switch
            {
                48 or 49 or 51 => consumeTypes.Count > 0,
                12 => buildings.Count > 0,
                _ => true,
            };
        }
        await admin.Ok("/Api/Employees/UpdateAccess", access);
    }

    /// <summary>The fields of the RoomInfoLog row the client's room status board reads from the push.</summary>
    public sealed record RoomInfoLog(int Id, int? RoomInfoId, string? Action);

    private static async Task<RoomInfoLog> Change(Channel<RoomInfoLog> changes, int roomId, string action)
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20));
        while (true)
        {
            var change = await changes.Reader.ReadAsync(timeout.Token);
            if (change.RoomInfoId == roomId && change.Action == action)
            {
                return change;
            }
        }
    }

    [Fact]
    public async Task Operator_logs_in_sets_up_rooms_checks_a_guest_in_and_out_and_the_hub_pushes_each_room_change()
    {
        var empId = await CreateOperator("2580");
        using var op = host.Client(empId);
        var login = await op.Ok("/Api/Employees/Login", new { UserId = empId, Password = "2580", HostName = "tests", HostIp = "127.0.0.1" });
        Assert.Equal(empId, login!["EmpID"]!.GetValue<string>());

        var changes = Channel.CreateUnbounded<RoomInfoLog>();
        await using var hub = new HubConnectionBuilder().WithUrl(new Uri(host.BaseAddress, "/ServerHub")).Build();
        hub.On<RoomInfoLog>("OnRoomInfoChanged", log => changes.Writer.TryWrite(log));
        await hub.StartAsync();

        var roomTypeId = (await op.Ok("/Api/RoomType/Create", new { TypeCode = "W" + Api.Code(), TypeName = "Web", MaxCardCount = 4, RoomPrice = 100 }))!.GetValue<int>();
        var usedBuildings = (await op.Ok("/Api/Building/ReadAll"))!.AsArray().Select(b => b!["BuildingCode"]!.GetValue<string>()).ToHashSet();
        var buildingCode = Enumerable.Range(1, 254).Select(i => i.ToString()).Where(c => !usedBuildings.Contains(c)).OrderBy(_ => Random.Shared.Next()).First();
        var buildingId = (await op.Ok("/Api/Building/Create", new { BuildingCode = buildingCode, BuildingName = "Web " + buildingCode, LayQuantity = 1 }))!.GetValue<int>();
        var usedLayers = (await op.Ok("/Api/BuildingLayer/ReadAll"))!.AsArray().Select(l => l!["LayerCode"]!.GetValue<string>()).ToHashSet();
        var layerCode = Enumerable.Range(1, 99).Select(i => i.ToString()).Where(c => !usedLayers.Contains(c)).OrderBy(_ => Random.Shared.Next()).First();
        var layerId = (await op.Ok("/Api/BuildingLayer/Create", new { BuildingCode = buildingCode, LayerCode = layerCode, LayerName = "F" + layerCode }))!.GetValue<int>();
        var prefix = new string(Api.Code(12).Where(char.IsLetter).Take(3).ToArray()).PadRight(3, 'W');
        try
        {
            await op.Ok("/Api/RoomInfo/BatchCreate", new
            {
                RoomInfo = new { BuildingCode = buildingCode, LayerCode = layerCode, BuildingReplaceNo = prefix, RoomTypeId = roomTypeId, MaxCardCount = 4 },
                RoomNoStart = 1,
                RoomNoEnd = 2,
            });
            var roomName = $"{prefix}{layerCode}01";
            var room = (await op.Ok($"/Api/RoomInfo/ReadByRoomName/{roomName}"))!;
            var roomId = room["Id"]!.GetValue<int>();
            await Change(changes, roomId, "C");

            // check-in: a guest card for the new building, as the express check-in sends it
            await Grant(empId);
            var checkIn = (await op.Ok("/Api/MakeCardRecord/IssueGuestCard", new
            {
                IssueGuestCardMode = 0,
                BillInfo = new { BillNo = "", GuestName = "Guest " + roomName, CheckInTypeCode = "Individual_Guest" },
                BillRoom = new
                {
                    BuildingCode = buildingCode, LayerCode = layerCode, RoomCode = room["RoomCode"]?.GetValue<string>(), SubRoomCode = room["SubRoomCode"]?.GetValue<string>(),
                    RoomName = roomName, LockNo = room["LockNo"]!.GetValue<string>(), InDate = DateTime.Today.AddHours(12), PlanOutDate = DateTime.Today.AddDays(1).AddHours(12), KeyType = "N", Price = 100,
                },
                CurrentCardInfo = new { CardCode = Api.Code(8), AutoCode = 0 },
            }))!;
            Assert.False(string.IsNullOrEmpty(checkIn["BillNo"]!.GetValue<string>()));
            await Change(changes, roomId, "U");
            Assert.Equal(1, (await op.Ok($"/Api/RoomInfo/ReadByRoomName/{roomName}"))!["StatusCode"]?.GetValue<int>());

            // check-out without the card, as the room status board sends it
            await op.Ok("/Api/MakeCardRecord/CheckOutBillRoomWithOutCard", new { RoomName = roomName });
            await Change(changes, roomId, "U");
            Assert.NotEqual(1, (await op.Ok($"/Api/RoomInfo/ReadByRoomName/{roomName}"))!["StatusCode"]?.GetValue<int>());
        }
        finally
        {
            // Building and layer codes are few: give them back.
            var rooms = (await op.Ok("/Api/RoomInfo/QueryRoomInfo", new { BuildingCode = buildingCode }))!.AsArray();
            await op.Post("/Api/RoomInfo/DeleteSelect", rooms);
            await op.Post($"/Api/BuildingLayer/Delete/{layerId}");
            await op.Post($"/Api/Building/Delete/{buildingId}");
        }
    }

    [Fact]
    public async Task A_client_log_upload_lands_in_the_clients_folder_under_logs()
    {
        using var client = host.Client("Admin");
        var log = "log " + Api.Code();
        using var content = new MultipartFormDataContent { { new StringContent(log), "file", "logs.zip" } };

        var response = await client.PostAsync("/Api/UploadLog/ClientUpload", content);

        Assert.True(response.IsSuccessStatusCode, await response.Content.ReadAsStringAsync());
        var dir = typeof(ServiceHost).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "eWebDir").Value!;
        Assert.Equal(log, await File.ReadAllTextAsync(Path.Combine(dir, "logs", "tests-127.0.0.1", "logs.zip")));
    }

    [Fact]
    public async Task A_wrong_password_is_refused_in_the_envelope_in_the_callers_language()
    {
        var empId = await CreateOperator("1357");
        using var op = host.Client(empId);
        op.DefaultRequestHeaders.Add("Accept-Language", "en-US");
        var result = await op.Post("/Api/Employees/Login", new { UserId = empId, Password = "1358", HostName = "tests", HostIp = "127.0.0.1" });
        Assert.False(result["Succeeded"]!.GetValue<bool>());
        Assert.Equal("The password is not correct", result["Errors"]!.GetValue<string>());
    }
}
