/*
 * Reads the room lines of one bill by querying bills joined with their rooms and the room
 * catalogue, projecting each row into a BillRoomDto; everything else comes from the inherited base
 * repository.
 */
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Entities;

using Furion.DependencyInjection;

using Infrastructure.Repository;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObdaNo.Infrastructure.Repository;

/// <summary>
/// Furion's ITransient marker makes the container create a fresh instance on each resolution.
/// </summary>
public class BillRoomsRepository : BaseRepository<BillRooms>, IBillRoomsRepository,ITransient
{
	public BillRoomsRepository(global::Domain.IRepository.UnitOfWorks.IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
	{
	}

	public async Task<List<BillRoomDto>> GetBillRooms(string billNo)
	{
		// Both joins are inner, so a bill room whose RoomName has no RoomInfo row is dropped, and
		// an unknown billNo gives an empty list.
		return await Db.Queryable<BillInfo>()
				.InnerJoin<BillRooms>((BillInfo, BillRooms) => BillInfo.BillNo == BillRooms.BillNo)
				.InnerJoin<RoomInfo>((BillInfo, BillRooms, RoomInfo) => BillRooms.RoomName == RoomInfo.RoomName)
				.Where((BillInfo, BillRooms) => BillInfo.BillNo == billNo)
				.Select((BillInfo, BillRooms, RoomInfo) => new BillRoomDto
				{
					BillNo = BillInfo.BillNo,
					IsPlanOrder = BillInfo.BillState == 3,
					BuildingCode = BillRooms.BuildingCode,
					LayerCode = BillRooms.LayerCode,
					RoomCode = BillRooms.RoomCode,
					SubRoomCode = BillRooms.SubRoomCode,
					RoomName = BillRooms.RoomName,
					LockNo = RoomInfo.LockNo,
					RoomTypeId = BillRooms.RoomTypeId,
					Price = BillRooms.Price,
					InDate = BillRooms.InDate,
					PlanOutDate = BillRooms.PlanOutDate,
					RealOutDate = BillRooms.RealOutDate,
					CalcPriceType = BillRooms.CalcPriceType,
					MakeCardCount = BillRooms.MakeCardCount,
					ReturnCardCount = BillRooms.ReturnCardCount,
					CheckInWithOutCard = BillRooms.CheckInWithOutCard,
					CheckOutWithOutCard = BillRooms.CheckOutWithOutCard,
					Status = BillRooms.Status,
					ExtRooms = BillRooms.ExtRooms,
					ExtRoomsLockNoList = BillRooms.ExtRoomsLockNoList,
					Area1 = BillRooms.Area1,
					Area2 = BillRooms.Area2,
					FloorList = BillRooms.FloorList,
					Operator = BillRooms.Operator,
					Remark = BillRooms.Remark,
					PhoneNumber = BillRooms.PhoneNumber
				}).ToListAsync();
	}
}
