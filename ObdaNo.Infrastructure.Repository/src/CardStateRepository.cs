/*
 * Reads card state rows joined to the make-card record named by each card's LastMakeCardAutoCode,
 * and shapes them into DTOs for three uses: a paged card list, a full detail view of one card, and
 * a filtered list of cards that may be reported lost. Each query left-joins CardState to
 * MakeCardRecord, so a card with no matching record still yields a row, with its record fields
 * empty. The two list methods replace null query and pagination models with defaults and add a
 * filter only for each criterion that is set. Both sort by LastMakeCardAutoCode descending before
 * paging.
 */
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.CardStates;
using ObdaNo.Domain.Model.Models.CardStates;

namespace ObdaNo.Infrastructure.Repository;

/// <summary>
///     卡片状态仓储实现类
/// </summary>
public class CardStateRepository(IUnitOfWorkManage unitOfWorkManage)
    : BaseRepository<CardState>(unitOfWorkManage), ICardStateRepository
{
    /// <summary>
    ///     获取卡片列表
    /// </summary>
    /// <param name="queryModel">查询模型</param>
    /// <param name="paginationModel">分页模型</param>
    /// <returns></returns>
    public async Task<PagerDto<CardInfoDto>> GetCardInfo(CardInfoQueryModel queryModel, PaginationModel paginationModel)
    {
        // DEFAULT
        queryModel ??= new CardInfoQueryModel();
        // With both arguments defaulted, the later reads of queryModel.State and of the paging
        // fields cannot throw on a null model.
        paginationModel ??= new PaginationModel();

        // QUERY
        var query = Db.Queryable<CardState>()
            .LeftJoin<MakeCardRecord>((cardState, makeCardRecord)
                => cardState.LastMakeCardAutoCode == makeCardRecord.AutoCode);

        // WHERE
        if (queryModel != null)
            if (queryModel.State is > -1)
                query = query.Where((cardState, makeCardRecord) => cardState.State == queryModel.State);

        // The anonymous type wraps a single key, so rows sort by LastMakeCardAutoCode descending
        // and cards with the highest last record code come first. The projection copies only the
        // list-view subset of card and record fields.
        var queryDto = query.OrderByDescending(cardState =>
                new
                {
                    cardState.LastMakeCardAutoCode
                })
            .Select((cardState, makeCardRecord)
                => new CardInfoDto
                {
                    CardCode = cardState.CardCode,
                    LastMakeCardAutoCode = cardState.LastMakeCardAutoCode,
                    State = cardState.State,
                    AutoCode = makeCardRecord.AutoCode,
                    CardType = makeCardRecord.CardType,
                    CardTypeCode = makeCardRecord.CardTypeCode,
                    UserID = makeCardRecord.UserID,
                    UserName = makeCardRecord.UserName,
                    BuildingCode = makeCardRecord.BuildingCode,
                    Building = makeCardRecord.Building,
                    LayerList = makeCardRecord.LayerList,
                    RoomName = makeCardRecord.RoomName,
                    Operator = makeCardRecord.Operator,
                    MakeCardDate = makeCardRecord.MakeCardDate,
                    ReturnCardDate = makeCardRecord.ReturnCardDate
                });


        // RefAsync lets the paged query write the total match count back after the await. It
        // starts at zero and is set on both branches below.
        RefAsync<int> total = 0;

        List<CardInfoDto> data;
        // With paging disabled, every matching row is loaded and the count is the list length.
        // Otherwise only one page is fetched while total receives the count of all matches; for
        // PageNumber 2 and PageSize 20, Datas holds matches 21 to 40 and Rows still reports the
        // full total.
        if (paginationModel.DisablePager)
        {
            data = await queryDto.ToListAsync();
            total = data.Count;
        }
        else
        {
            data = await queryDto.ToPageListAsync(paginationModel.PageNumber, paginationModel.PageSize, total);
        }

        // Rows carries the overall match count, not the size of Datas, so a caller can work out
        // the number of pages from it.
        return new PagerDto<CardInfoDto>
        {
            Rows = total.Value,
            Datas = data
        };
    }

    /// <summary>
    /// GetCardInfoByCardCode
    /// </summary>
    /// <param name="cardCode"></param>
    /// <returns></returns>
    public async Task<CardInfoDto> GetCardInfoByCardCode(string cardCode)
    {
        // Looks up a card by exact CardCode. It projects far more of the make-card record than the
        // list view, including check-in dates, room and lock codes, extra floors and rooms, time
        // sections and bill fields. FirstAsync takes a single row from the result.
        return await Db.Queryable<CardState>()
            .LeftJoin<MakeCardRecord>((cardState, makeCardRecord) =>
                cardState.LastMakeCardAutoCode == makeCardRecord.AutoCode)
            .Where((cardState, makeCardRecord) => cardState.CardCode == cardCode)
            .Select((cardState, makeCardRecord) => new CardInfoDto
            {
                CardCode = cardState.CardCode,
                LastMakeCardAutoCode = cardState.LastMakeCardAutoCode,
                State = cardState.State,
                AutoCode = makeCardRecord.AutoCode,
                CardTypeCode = makeCardRecord.CardTypeCode,
                CardType = makeCardRecord.CardType,
                KeyType = makeCardRecord.KeyType,
                CheckInTypeCode = makeCardRecord.CheckInTypeCode,
                UserID = makeCardRecord.UserID,
                UserName = makeCardRecord.UserName,
                IDType = makeCardRecord.IDType,
                IDCode = makeCardRecord.IDCode,
                CheckInDate = makeCardRecord.CheckInDate,
                CheckOutDate = makeCardRecord.CheckOutDate,
                IntoRoomSumDay = makeCardRecord.IntoRoomSumDay,
                BuildingCode = makeCardRecord.BuildingCode,
                Building = makeCardRecord.Building,
                LayerList = makeCardRecord.LayerList,
                RoomCode = makeCardRecord.RoomCode,
                SubRoomCode = makeCardRecord.SubRoomCode,
                RoomName = makeCardRecord.RoomName,
                RoomType = makeCardRecord.RoomType,
                LockType = makeCardRecord.LockType,
                LockNoList = makeCardRecord.LockNoList,
                MakeCardDate = makeCardRecord.MakeCardDate,
                ReturnCardDate = makeCardRecord.ReturnCardDate,
                DisableDate = makeCardRecord.DisableDate,
                LostOrderDate = makeCardRecord.LostOrderDate,
                LostCardCode = makeCardRecord.LostCardCode,
                LostCardDate = makeCardRecord.LostCardDate,
                ReplaceNo = makeCardRecord.ReplaceNo,
                AreaList = makeCardRecord.AreaList,
                ExtFloorList = makeCardRecord.ExtFloorList,
                ExtRooms = makeCardRecord.ExtRooms,
                CanOpenDBLock = makeCardRecord.CanOpenDBLock,
                ChanelMode = makeCardRecord.ChanelMode,
                TimeSection1 = makeCardRecord.TimeSection1,
                TimeSection2 = makeCardRecord.TimeSection2,
                TimeSection3 = makeCardRecord.TimeSection3,
                BillNo = makeCardRecord.BillNo,
                IsPlanOrder = makeCardRecord.IsPlanOrder,
                HasConsumeOrders = makeCardRecord.HasConsumeOrders,
                IDDate = makeCardRecord.IDDate,
                KeyCoder = makeCardRecord.KeyCoder,
                Operator = makeCardRecord.Operator,
                Remark = makeCardRecord.Remark
            }).FirstAsync();
    }


    /// <summary>
    /// 获取可挂失卡型
    /// </summary>
    /// <param name="queryModel"></param>
    /// <param name="paginationModel"></param>
    /// <returns></returns>
    public async Task<List<LostCardInfoDto>> GetLostCard(LostCardInfoQueryModel queryModel, PaginationModel paginationModel)
    {
        // DEFAULT
        queryModel ??= new LostCardInfoQueryModel();
        // The base Where always applies. It keeps cards whose State equals the requested State and
        // whose current record has no ReturnCardDate, so a card already returned is never listed
        // here.
        paginationModel ??= new PaginationModel();

        // QUERY
        var query = Db.Queryable<CardState>()
            .LeftJoin<MakeCardRecord>((cardState, makeCardRecord) =>
                cardState.LastMakeCardAutoCode == makeCardRecord.AutoCode).Where((cardState, makeCardRecord) =>
                cardState.State == queryModel.State && makeCardRecord.ReturnCardDate == null);
               
        // WHERE
        if (queryModel != null)
        {
            // A CardTypeCode of null, or below zero, means any type; 0 or above must match
            // exactly.
            if (queryModel.CardTypeCode is > -1)
                query = query.Where((cardState, makeCardRecord) => makeCardRecord.CardTypeCode == queryModel.CardTypeCode);
           
            // Both UserID and UserName must be non-null for a row to pass. Then a substring match
            // on either field is enough, so part of a name or an ID finds the card, but a record
            // missing either field is dropped.
            if(queryModel.KeyCardHolder.IsNotEmptyOrNull())
                query = query.Where((cardState, makeCardRecord) => 
                    makeCardRecord.UserID != null && makeCardRecord.UserName != null &&
                    (makeCardRecord.UserID.Contains(queryModel.KeyCardHolder) || makeCardRecord.UserName.Contains(queryModel.KeyCardHolder)));

            // Only a null RoomName skips this filter. An empty string still applies it, which
            // matches every record with a non-null RoomName and drops those where RoomName is
            // null.
            if(queryModel.RoomName != null)
                query = query.Where((cardState, makeCardRecord) => makeCardRecord.RoomName != null && makeCardRecord.RoomName.Contains(queryModel.RoomName));
                
            // Unless CanLostGuestCard is set, records whose CardTypeCode is 1 are excluded from
            // the result.
            if(!queryModel.CanLostGuestCard)
                query = query.Where((cardState, makeCardRecord) => makeCardRecord.CardTypeCode != 1);
                
            // A non-null LostCardNo narrows the result to the card whose CardCode equals it
            // exactly, unlike the substring matches used for holder and room.
            if(queryModel.LostCardNo != null)
                query = query.Where((cardState, makeCardRecord) => cardState.CardCode == queryModel.LostCardNo);
        }
        
        // The order is the same descending LastMakeCardAutoCode order as in GetCardInfo. The
        // projection leaves out ReturnCardDate because the base filter keeps only rows where it is
        // null.
        var queryDto = query.OrderByDescending(cardState =>
                new
                {
                    cardState.LastMakeCardAutoCode
                })
            .Select((cardState, makeCardRecord)
                => new LostCardInfoDto
                {
                    CardCode = cardState.CardCode,
                    LastMakeCardAutoCode = cardState.LastMakeCardAutoCode,
                    State = cardState.State,
                    AutoCode = makeCardRecord.AutoCode,
                    CardType = makeCardRecord.CardType,
                    CardTypeCode = makeCardRecord.CardTypeCode,
                    UserID = makeCardRecord.UserID,
                    UserName = makeCardRecord.UserName,
                    BuildingCode = makeCardRecord.BuildingCode,
                    Building = makeCardRecord.Building,
                    LayerList = makeCardRecord.LayerList,
                    RoomName = makeCardRecord.RoomName,
                    Operator = makeCardRecord.Operator,
                    MakeCardDate = makeCardRecord.MakeCardDate
                });

        // Paging always applies here and no total is requested. Callers get a bare page with no
        // overall count, unlike GetCardInfo.
        var data = await queryDto.ToPageListAsync(paginationModel.PageNumber, paginationModel.PageSize);
        return data;
    }
}
