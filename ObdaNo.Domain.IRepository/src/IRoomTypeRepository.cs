using Domain.IRepository;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Domain.IRepository;

public interface IRoomTypeRepository : IBaseRepository<RoomType>
{
}
