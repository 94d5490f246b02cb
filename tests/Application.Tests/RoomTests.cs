using ObdaNo.Application.Contracts;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;

namespace Application.Tests;

public class RoomTests
{
    [Fact]
    public async Task A_non_Admin_without_the_room_right_is_refused_a_room_change_and_passes_with_it()
    {
        var empId = await OperatorTests.CreateOperator("1");
        await using var scope = Host.As(empId);
        var rooms = scope.Get<IRoomInfoServices>();

        var refused = await rooms.Create(new RoomInfo { RoomName = "T" + Host.Code() });
        Assert.False(refused.Succeeded);

        await scope.Get<ISysOperatorPowerServices>().Add(new SysOperatorPower { OperatorID = empId, FuncID = SysFunctionsConsts.客房信息 });
        var checkedFurther = await rooms.Create(new RoomInfo { RoomName = "T" + Host.Code() });
        Assert.False(checkedFurther.Succeeded);
        Assert.NotEqual(refused.Errors, checkedFurther.Errors);
    }

    [Fact]
    public async Task Building_floor_and_rooms_are_created_with_lock_numbers_and_read_back()
    {
        await using var admin = Host.As("Admin");
        var roomTypeId = await admin.Get<IRoomTypeServices>().Create(new RoomType { TypeCode = "T" + Host.Code(), TypeName = "Test", MaxCardCount = 4, RoomPrice = 100 });
        Assert.True(roomTypeId.Succeeded, roomTypeId.Errors);

        var buildings = admin.Get<IBuildingServices>();
        var used = (await buildings.Query()).Select(b => b.BuildingCode).ToHashSet();
        var buildingCode = Enumerable.Range(1, 254).Select(i => i.ToString()).Where(c => !used.Contains(c)).OrderBy(_ => Random.Shared.Next()).First();
        var building = await buildings.Create(new Building { BuildingCode = buildingCode, BuildingName = "Test " + buildingCode, LayQuantity = 1 });
        Assert.True(building.Succeeded, building.Errors);
        var otherCode = Enumerable.Range(1, 254).Select(i => i.ToString()).Where(c => !used.Contains(c) && c != buildingCode).First();
        Assert.True((await buildings.Create(new Building { BuildingCode = otherCode, BuildingName = "Test " + otherCode, LayQuantity = 1 })).Succeeded);

        var layers = admin.Get<IBuildingLayerServices>();
        var usedLayers = (await layers.Query()).Select(l => l.LayerCode).ToHashSet();
        var layerCode = Enumerable.Range(1, 99).Select(i => i.ToString()).Where(c => !usedLayers.Contains(c)).OrderBy(_ => Random.Shared.Next()).First();
        var layer = await layers.Create(new BuildingLayer { BuildingCode = buildingCode, LayerCode = layerCode, LayerName = "F" + layerCode });
        Assert.True(layer.Succeeded, layer.Errors);
        // the same floor number in another building is a floor of its own
        var otherLayer = await layers.Create(new BuildingLayer { BuildingCode = otherCode, LayerCode = layerCode, LayerName = "F" + layerCode });
        Assert.True(otherLayer.Succeeded, otherLayer.Errors);

        try
        {
        var prefix = new string(Host.Code(8).Where(char.IsLetter).Take(3).ToArray()).PadRight(3, 'X');
        var created = await admin.Get<IRoomInfoServices>().BatchCreate(new BatchCreateRoomInfoDto
        {
            RoomInfo = new RoomInfo { BuildingCode = buildingCode, LayerCode = layerCode, BuildingReplaceNo = prefix, RoomTypeId = roomTypeId.Data, MaxCardCount = 4 },
            RoomNoStart = 1,
            RoomNoEnd = 4,
            RoomNoFilter1 = 4,
        });
        Assert.True(created.Succeeded, created.Errors);
        Assert.Equal("3", created.Data);

        var read = (await admin.Get<IRoomInfoServices>().ReadByBuildingCode(buildingCode)).Data!.OrderBy(r => r.RoomName).ToList();
        Assert.Equal([$"{prefix}{layerCode}01", $"{prefix}{layerCode}02", $"{prefix}{layerCode}03"], read.Select(r => r.RoomName));
        Assert.Equal($"{buildingCode.PadLeft(3, '0')}.{layerCode.PadLeft(3, '0')}.{(layerCode + "01").PadLeft(5, '0')}", read[0].LockNo);
        Assert.All(read, r => Assert.Equal(roomTypeId.Data, r.RoomTypeId));

        // the other building's floor has no rooms, whatever this building has on its number
        Assert.True((await layers.Delete(otherLayer.Data)).Succeeded);
        var renamed = await admin.Get<IRoomTypeServices>().Update(new RoomType { Id = roomTypeId.Data, TypeCode = "T" + Host.Code(), TypeName = "Test", MaxCardCount = 4, RoomPrice = 100 });
        Assert.True(renamed.Succeeded, renamed.Errors);
        }
        finally
        {
            // Building and layer codes are few (1..254): give them back.
            await admin.Get<IRoomInfoServices>().Delete(r => r.BuildingCode == buildingCode);
            await layers.Delete(l => (l.BuildingCode == buildingCode || l.BuildingCode == otherCode) && l.LayerCode == layerCode);
            await buildings.Delete(b => b.BuildingCode == buildingCode || b.BuildingCode == otherCode);
        }
    }
}
