using Domain.IRepository;
using ObdaNo.Domain.Model.Dtos.RoomCardCodeList;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Domain.IRepository;

public interface IRoomCardCodeListRepository : IBaseRepository<RoomCardCodeList>
{
    Task<List<CardState>> GetCardList(GetRoomCardDto getCardListDto);
}
