/*
 * Returns the card states for either an order or a room. With a bill number, it joins each card
 * state to the card's last card-making record and keeps type-1 cards of that bill. Without one, it
 * builds SQL over RoomCardCodeList for the given building, layer, room and sub-room. That SQL is
 * then narrowed by the requested card state.
 */
using Domain.IRepository.UnitOfWorks;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model;
using ObdaNo.Domain.Model.Dtos.RoomCardCodeList;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;
using Infrastructure.Repository;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Infrastructure.Repository
{
    public class RoomCardCodeListRepository : BaseRepository<RoomCardCodeList>,
        IRoomCardCodeListRepository
    {
        public RoomCardCodeListRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
        {
        }

        public async Task<List<CardState>> GetCardList(GetRoomCardDto getCardListDto)
        {
            // The bill number takes precedence, and the room fields and CardState value are then
            // ignored.
            if (getCardListDto.BillNo.IsNotNullOrEmpty())//根据单号获取授权过的卡号
            {
                return await Db.Queryable<CardState>()
                    .InnerJoin<MakeCardRecord>((state, record) => state.LastMakeCardAutoCode == record.AutoCode)
                    .Where((state, record) => record.CardTypeCode == 1 && record.BillNo == getCardListDto.BillNo)
                    .ToListAsync();
            }

            // Every branch also requires State 1 in CardState. The branches differ only in the
            // IsPlanOrder flag of the card's last card-making record.
            string sql = @"Select CardCode from RoomCardCodeList
where BuildingCode=@BuildingCode and LayerCode=@LayerCode
and RoomCode=@RoomCode and SubRoomCode=@SubRoomCode";
            // 0 adds no IsPlanOrder filter, and 1 keeps cards last made with IsPlanOrder 0. Any
            // other value, such as 2, keeps cards last made with IsPlanOrder 1.
            switch (getCardListDto.CardState)
            {
                case 0:
                    sql += @"  and CardCode in (Select CardCode from CardState where State=1) ";
                    break;
                case 1:
                    sql += @" and CardCode in (Select CardCode from CardState where State=1)
and CardCode in (
      Select C.CardCode
      from CardState as C
      inner join MakeCardRecord as M on C.LastMakeCardAutoCode=M.AutoCode
      where M.IsPlanOrder=0
)";
                    break;
                default:
                    sql += @" and CardCode in (Select CardCode from CardState where State=1)
and CardCode in (
      Select C.CardCode
      from CardState as C
      inner join MakeCardRecord as M on C.LastMakeCardAutoCode=M.AutoCode
      where M.IsPlanOrder=1
)";
                    break;
            }

            // Each value is sent as a named parameter after string interpolation, so a null
            // property is sent as an empty string. Only CardCode is selected, so it is the sole
            // column that can fill the results.
            return await Db.Ado.SqlQueryAsync<CardState>(sql, new
            {
                BuildingCode = $"{getCardListDto.BuildingCode}",
                LayerCode = $"{getCardListDto.LayerCode}",
                RoomCode = $"{getCardListDto.RoomCode}",
                SubRoomCode = $"{getCardListDto.SubRoomCode}"
            });
        }
    }
}
