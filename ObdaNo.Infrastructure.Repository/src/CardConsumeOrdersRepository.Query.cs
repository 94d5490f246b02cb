/*
 * Read-only queries over cards, their make-card records and consume orders. Most start from
 * CardState joined to the make-card record that the card last issued, through
 * LastMakeCardAutoCode, so they see only each card's current issue. They then narrow by card
 * state, card type, consume type, card code or order number, and return either entities or DTOs.
 * GetConsumeOrderDetailByCard produces ConsumeOrderDetailDto rows whose AutoCode and TypeCode are
 * the inputs GetTodayConsumeRecord expects.
 */
using ObdaNo.Domain.Model.Dtos.ConsumeServices;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.QueryModels.ConsumeServices;
using ObdaNo.Domain.Model.Dtos;
using Infrastructure.Shared.Extensions;
using ObdaNo.Domain.Shared.Extensions;
using ObdaNo.Domain.Model.Models.QueryReports;

namespace ObdaNo.Infrastructure.Repository;

/// <summary>
/// 卡船工单(显示住房登记单) 仓储实现类
/// </summary>
public partial class CardConsumeOrdersRepository
{
    /// <summary>
    /// Returns the current make-card records of cards with State 1 and CardTypeCode 1, optionally
    /// narrowed by room, card code and user name. The list is ordered by RoomName, descending.
    /// </summary>
    public async Task<List<MakeCardRecord>> GetCheckedInConsumeOrder(MakeCardRecordQueryModel queryModel)
    {
        // A null model becomes an empty one, so no optional filter applies and every matching card
        // is returned.
        queryModel ??= new MakeCardRecordQueryModel();

        var queryable = Db.Queryable<CardState>()
            .InnerJoin<MakeCardRecord>((CardState, MakeCardRecord) => CardState.LastMakeCardAutoCode == MakeCardRecord.AutoCode)
            .Where((CardState, MakeCardRecord) => CardState.State == 1 && MakeCardRecord.CardTypeCode == 1);

        if (queryModel.RoomName?.IsNotEmptyOrNull() == true)
        {
            queryable = queryable.Where((CardState, MakeCardRecord) => MakeCardRecord.RoomName != null && MakeCardRecord.RoomName.Contains(queryModel.RoomName));
        }

        if (queryModel.CardCode?.IsNotEmptyOrNull() == true)
        {
            // This filter matches on the card code held in CardState, not in the make-card record,
            // and unlike the other filters it has no null check on the column.
            queryable = queryable.Where((CardState, MakeCardRecord) => CardState.CardCode.Contains(queryModel.CardCode));
        }

        if (queryModel.UserName?.IsNotEmptyOrNull() == true)
        {
            queryable = queryable.Where((CardState, MakeCardRecord) => MakeCardRecord.UserName != null && MakeCardRecord.UserName.Contains(queryModel.UserName));
        }

        return await queryable
            .OrderByDescending((CardState, MakeCardRecord) => new
            {
                MakeCardRecord.RoomName
            })
            .Select((CardState, MakeCardRecord) => MakeCardRecord)
            .ToListAsync();
    }

    /// <summary>
    /// Lists consume records of one consume type for every card with State 1 and CardTypeCode 1,
    /// newest record Id first. Only the TypeCode of the argument is read. ConsumeName, Operator and
    /// WorkStation are not set in the projected DTOs.
    /// </summary>
    public async Task<List<ConsumeRecordDto>> GetCheckedInConsumeRecord(CardConsumeType cardConsumeType)
    {
        var queryable = Db.Queryable<CardState>()
            .InnerJoin<MakeCardRecord>((CardState, MakeCardRecord) => CardState.LastMakeCardAutoCode == MakeCardRecord.AutoCode)
            .InnerJoin<CardConsumeOrders>((CardState, MakeCardRecord, CardConsumeOrders) => MakeCardRecord.AutoCode == CardConsumeOrders.AutoCode)
            .InnerJoin<CardConsumeRecords>((CardState, MakeCardRecord, CardConsumeOrders, CardConsumeRecords) => CardConsumeOrders.AutoCode == CardConsumeRecords.AutoCode && CardConsumeOrders.TypeCode == CardConsumeRecords.TypeCode)
            .Where((CardState, MakeCardRecord, CardConsumeOrders, CardConsumeRecords) => CardState.State == 1 && MakeCardRecord.CardTypeCode == 1 && CardConsumeOrders.TypeCode == cardConsumeType.TypeCode);

        return await queryable
            .OrderByDescending((CardState, MakeCardRecord, CardConsumeOrders, CardConsumeRecords) => new
            {
                CardConsumeRecords.Id
            })
            .Select((CardState, MakeCardRecord, CardConsumeOrders, CardConsumeRecords) => new ConsumeRecordDto
            {
                AutoCode = MakeCardRecord.AutoCode,
                TypeCode = CardConsumeOrders.TypeCode,
                SeqNo = CardConsumeRecords.SeqNo,
                ConsumeCount = CardConsumeRecords.ConsumeCount,
                ConsumeDateTime = CardConsumeRecords.ConsumeDateTime,
                CardCode = CardState.CardCode,
                UserName = MakeCardRecord.UserName,
                RoomName = MakeCardRecord.RoomName
            })
            .ToListAsync();
    }

    /// <summary>
    /// 获取卡片的消费记录
    /// </summary>
    /// <param name="cardState">卡片状态</param>
    /// <returns></returns>
    public async Task<List<ConsumeOrderDetailDto>> GetConsumeOrderDetailByCard(CardState cardState)
    {
        // Left joins keep the card row even when its current make-card record has no consume
        // orders, so such a card yields one row whose order and consume-type fields are empty.
        // Otherwise it yields one row per consume order. Only make-card records with no
        // ReturnCardDate are included.
        var queryable = await Db.Queryable<CardState>()
                            .InnerJoin<MakeCardRecord>((CardState, MakeCardRecord) => CardState.LastMakeCardAutoCode == MakeCardRecord.AutoCode)
                            .LeftJoin<CardConsumeOrders>((CardState, MakeCardRecord, CardConsumeOrders) => MakeCardRecord.AutoCode == CardConsumeOrders.AutoCode)
                            .LeftJoin<CardConsumeType>((CardState, MakeCardRecord, CardConsumeOrders, CardConsumeType) => CardConsumeOrders.TypeCode == CardConsumeType.TypeCode)
                            .Where((CardState, MakeCardRecord, CardConsumeOrders, CardConsumeType) => CardState.CardCode == cardState.CardCode && MakeCardRecord.ReturnCardDate == null)
                            .Select((CardState, MakeCardRecord, CardConsumeOrders, CardConsumeType) => new ConsumeOrderDetailDto
                            {
                                CardCode = CardState.CardCode,
                                LastMakeCardAutoCode = CardState.LastMakeCardAutoCode,
                                State = CardState.State,

                                AutoCode = MakeCardRecord.AutoCode,
                                CardType = MakeCardRecord.CardType,
                                CardTypeCode = MakeCardRecord.CardTypeCode,
                                LostCardCode = MakeCardRecord.LostCardCode,
                                UserID = MakeCardRecord.UserID,
                                UserName = MakeCardRecord.UserName,
                                IDType = MakeCardRecord.IDType,
                                IDCode = MakeCardRecord.IDCode,
                                RoomType = MakeCardRecord.RoomType,
                                BuildingCode = MakeCardRecord.BuildingCode,
                                Building = MakeCardRecord.Building,
                                LayerList = MakeCardRecord.LayerList,
                                RoomCode = MakeCardRecord.RoomCode,
                                SubRoomCode = MakeCardRecord.SubRoomCode,
                                RoomName = MakeCardRecord.RoomName,
                                Operator = MakeCardRecord.Operator,
                                MakeCardDate = MakeCardRecord.MakeCardDate,
                                ReturnCardDate = MakeCardRecord.ReturnCardDate,
                                LostOrderDate = MakeCardRecord.LostOrderDate,
                                LostCardDate = MakeCardRecord.LostCardDate,
                                DisableDate = MakeCardRecord.DisableDate,
                                CheckInDate = MakeCardRecord.CheckInDate,
                                CheckOutDate = MakeCardRecord.CheckOutDate,
                                ReplaceNo = MakeCardRecord.ReplaceNo,
                                Remark = MakeCardRecord.Remark,
                                AreaList = MakeCardRecord.AreaList,
                                ExtFloorList = MakeCardRecord.ExtFloorList,
                                CanOpenDBLock = MakeCardRecord.CanOpenDBLock,
                                ChanelMode = MakeCardRecord.ChanelMode,
                                LockType = MakeCardRecord.LockType,
                                LockNoList = MakeCardRecord.LockNoList,
                                TimeSection1 = MakeCardRecord.TimeSection1,
                                TimeSection2 = MakeCardRecord.TimeSection2,
                                TimeSection3 = MakeCardRecord.TimeSection3,
                                IsPlanOrder = MakeCardRecord.IsPlanOrder,
                                CheckInTypeCode = MakeCardRecord.CheckInTypeCode,
                                HasConsumeOrders = MakeCardRecord.HasConsumeOrders,
                                KeyCoder = MakeCardRecord.KeyCoder,
                                IDDate = MakeCardRecord.IDDate,
                                ExtRooms = MakeCardRecord.ExtRooms,
                                BillNo = MakeCardRecord.BillNo,

                                TypeCode = CardConsumeOrders.TypeCode,
                                OrderTimes = CardConsumeOrders.OrderTimes,
                                LeftTimes = CardConsumeOrders.LeftTimes,
                                ConsumeName = CardConsumeType.ConsumeName
                            })
                            .ToListAsync();

        // An unknown card code or a returned card gives an empty list, not null.
        return queryable;
    }

    /// <summary>
    /// 根据宿泊单号获取消费记录
    /// </summary>
    /// <param name="orderNo">宿泊单号</param>
    /// <returns></returns>
    public async Task<List<CardConsumeOrders>> GetConsumeOrderDetailByOrderNo(int orderNo)
    {
        // The order number is matched against MakeCardRecord.AutoCode, and all consume orders of
        // that record are returned as entities; the inner join gives an empty list when there are
        // none.
        var queryable = await Db.Queryable<MakeCardRecord>()
                            .InnerJoin<CardConsumeOrders>((MakeCardRecord, CardConsumeOrders) => MakeCardRecord.AutoCode == CardConsumeOrders.AutoCode)
                            .Where((MakeCardRecord, CardConsumeOrders) => MakeCardRecord.AutoCode == orderNo)
                            .Select((MakeCardRecord, CardConsumeOrders) => CardConsumeOrders)
                            .ToListAsync();

        return queryable;
    }

    /// <summary>
    /// 检索今日消费记录
    /// </summary>
    /// <param name="consumeOrderDetail"></param>
    /// <returns></returns>
    public async Task<List<CardConsumeRecords>> GetTodayConsumeRecord(ConsumeOrderDetailDto consumeOrderDetail)
    {
        // The local date is turned into an eight-digit year-month-day integer, which is then
        // compared with the IDDate column of each consume record.
        var dateId = DateTime.Now.ToString("yyyyMMdd").ToInt();

        // Only records with the same AutoCode and TypeCode as the given detail, stamped with
        // today's IDDate, are returned.
        var queryable = await Db.Queryable<CardConsumeRecords>()
                            .Where(CardConsumeRecords => CardConsumeRecords.AutoCode == consumeOrderDetail.AutoCode)
                            .Where(CardConsumeRecords => CardConsumeRecords.TypeCode == consumeOrderDetail.TypeCode)
                            .Where(CardConsumeRecords => CardConsumeRecords.IDDate == dateId)
                            .Select(CardConsumeRecords => CardConsumeRecords)
                            .ToListAsync();

        return queryable;
    }
}
