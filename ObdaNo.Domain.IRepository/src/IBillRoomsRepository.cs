using Domain.IRepository;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Domain.IRepository;

public interface IBillRoomsRepository : IBaseRepository<BillRooms>
{
    Task<List<BillRoomDto>> GetBillRooms(string billNo);
}
