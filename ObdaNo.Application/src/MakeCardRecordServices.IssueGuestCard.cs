/*
 * Registers a guest stay for a room inside one transaction. IssueGuestCard first frees the card
 * when a new physical card is issued, then creates or reuses the bill and the bill room, refreshes
 * the bill status, links the card to the room, and updates the room's occupancy or plan fields. It
 * then creates or extends the make-card record, marks the card in use, and saves any consume
 * orders before committing and auditing. NoIssueGuestCard follows the same bill, bill room and
 * room path, but creates no card, room card or make-card record. Both methods write the bill
 * number back into the incoming dto, and every later step reads it from there, so the bill step
 * must run first.
 */
using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts.Dtos.MakeCardRecord;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using Furion.Localization;
using Infrastructure.Shared.Helpers;
using System;
using System.Threading.Tasks;
using Z.ExtensionMethods.VB;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Dtos.ConsumeServices;

namespace ObdaNo.Application;

public partial class MakeCardRecordServices
{
    /// <summary>
    ///     发客卡
    /// </summary>
    /// <param name="issueGuestCardDto"></param>
    /// <returns></returns>
    public async Task<ResultDto<IssueGuestCardReturnDto>> IssueGuestCard(IssueGuestCardDto issueGuestCardDto)
    {
        // All steps share one transaction; any early failure return ends it without a commit.
        using var tran = UnitOfWorkManage.BeginTran();

        // The modes that issue a new card first free that card from its earlier use.
        // IssueGuestCardNew only extends the existing record and does not return the card.
        switch (issueGuestCardDto.IssueGuestCardMode)
        {
            // ReturnCardInternal opens no transaction of its own, so its changes join this one.
            // With CardState 0 it closes the card's last make-card record. If that card was in
            // use, it also takes the card off its previous room's count before the card is reused
            // here.
            case IssueGuestCardMode.NoIssueGuestCardChangeRoom or IssueGuestCardMode.IssueGuestCardReNew or IssueGuestCardMode.IssueGuestCardChangeRoom or IssueGuestCardMode.ReIssue:
                var returnRes = await ReturnCardInternal(new ReturnCardDto { CardCode = issueGuestCardDto.CurrentCardInfo.CardCode, CardState = 0, IsCardOperate = true, ChangeValidTime = false, SetUserStateLeaved = true, UpdateUserState = true });
                // A failed return stops the issue before any bill is touched, and the uncommitted
                // transaction is ended when tran is disposed.
                if (!returnRes.Succeeded)
                    return Fail<IssueGuestCardReturnDto>(returnRes.Errors);

                break;
        }

        // Old guest cards for the room are ended only when the config allows it and the caller
        // asks for it.
        if (_systemConfig.System_AbortOldGuestCard == true && issueGuestCardDto.CheckOutWithoutCard)
        {
            // When BillRoom.BillNo is blank, this call writes the room's latest bill number into
            // it. The assignment after the bill step later overwrites that value with BillInfo's
            // number.
            var chOutRes = await CheckOutBillRoomWithOutCardInternal(issueGuestCardDto.BillRoom);
            if (!chOutRes.Succeeded)
                return Fail<IssueGuestCardReturnDto>(chOutRes.Errors);
        }


        // An empty bill number starts a new bill; otherwise the existing bill is reused and only
        // its missing guest fields are filled in.
        if (string.IsNullOrWhiteSpace(issueGuestCardDto.BillInfo.BillNo))
        {
            // The generated number is stored in the caller's dto, so the bill room, room card,
            // make-card record and returned value below all use it.
            var newBillNo = await _lastBillNoServices.GetBillNo();
            issueGuestCardDto.BillInfo.BillNo = newBillNo.BillNo();
            issueGuestCardDto.BillInfo.Locked = false;
            issueGuestCardDto.BillInfo.Operator = _commonServices.GetUserId();
            issueGuestCardDto.BillInfo.CreateUser = _commonServices.GetUserId();
            issueGuestCardDto.BillInfo.CreateTime = DateTime.Now;
            // Add reports a count or id; zero or less is treated as failure and leaves the
            // transaction uncommitted.
            if (await _billInfoServices.Add(issueGuestCardDto.BillInfo) <= 0)
                return Fail<IssueGuestCardReturnDto>(L.Text["新增入住单失败"]);
        }
        else
        {
            // An existing bill is loaded by number only; a number that matches nothing fails the
            // whole issue rather than creating a bill.
            var dbBillInfo = await _billInfoServices.Single(b => b.BillNo == issueGuestCardDto.BillInfo.BillNo);
            if (dbBillInfo == null)
                return Fail<IssueGuestCardReturnDto>(L.Text["入住单不存在"]);

            //设置默认值
            dbBillInfo.GuestNo ??= issueGuestCardDto.BillInfo.GuestNo;
            // Stored guest details win; an incoming value is used only where the stored one is
            // null. Example: a stored GuestName of null takes the incoming name, while a stored
            // non-null name stays unchanged.
            dbBillInfo.GuestName ??= issueGuestCardDto.BillInfo.GuestName;
            dbBillInfo.IDType ??= issueGuestCardDto.BillInfo.IDType;
            dbBillInfo.IDCode ??= issueGuestCardDto.BillInfo.IDCode;
            dbBillInfo.UpdateUser = _commonServices.GetUserId();
            dbBillInfo.UpdateTime = DateTime.Now;
            if (!await _billInfoServices.Update(dbBillInfo))
                return Fail<IssueGuestCardReturnDto>(L.Text["更新入住单失败"]);
        }


        //默认是按照新单登记

        issueGuestCardDto.BillRoom.BillNo = issueGuestCardDto.BillInfo.BillNo;
        // A bill room is identified by bill number and the four room codes, not by RoomName.
        var dbBillRoom = await _billRoomsServices.Single(b => b.BillNo == issueGuestCardDto.BillRoom.BillNo && b.BuildingCode == issueGuestCardDto.BillRoom.BuildingCode && b.LayerCode == issueGuestCardDto.BillRoom.LayerCode && b.RoomCode == issueGuestCardDto.BillRoom.RoomCode && b.SubRoomCode == issueGuestCardDto.BillRoom.SubRoomCode);
        // A new bill room starts with MakeCardCount 1 for the card issued in this call. An
        // existing one is adjusted per mode below, and a mode matching neither case only gets the
        // operator and update stamps.
        if (dbBillRoom == null)
        {
            //保存登记信息
            dbBillRoom = new BillRooms
            {
                BillNo = issueGuestCardDto.BillRoom.BillNo,
                //房号信息
                BuildingCode = issueGuestCardDto.BillRoom.BuildingCode,
                LayerCode = issueGuestCardDto.BillRoom.LayerCode,
                RoomCode = issueGuestCardDto.BillRoom.RoomCode,
                SubRoomCode = issueGuestCardDto.BillRoom.SubRoomCode,
                RoomName = issueGuestCardDto.BillRoom.RoomName,
                RoomTypeId = issueGuestCardDto.BillRoom.RoomTypeId,
                Price = issueGuestCardDto.BillRoom.Price,
                CalcPriceType = issueGuestCardDto.BillRoom.CalcPriceType,
                //入退时间
                InDate = issueGuestCardDto.BillRoom.InDate,
                PlanOutDate = issueGuestCardDto.BillRoom.PlanOutDate,
                RealOutDate = null,
                //卡数量
                MakeCardCount = 1,
                ReturnCardCount = 0,
                CheckInWithOutCard = 0,
                CheckOutWithOutCard = 0,
                Status = (byte)(issueGuestCardDto.BillRoom.IsPlanOrder ? 3 : 0),
                // 关联房间
                ExtRooms = issueGuestCardDto.BillRoom.ExtRooms,
                ExtRoomsLockNoList = issueGuestCardDto.BillRoom.ExtRoomsLockNoList,
                Area1 = issueGuestCardDto.BillRoom.Area1,
                Area2 = issueGuestCardDto.BillRoom.Area2,
                FloorList = issueGuestCardDto.BillRoom.FloorList,
                Operator = _commonServices.GetUserId(),
                Remark = issueGuestCardDto.BillRoom.Remark,
                PhoneNumber = issueGuestCardDto.BillRoom.PhoneNumber,
                CreateUser = _commonServices.GetUserId(),
                CreateTime = DateTime.Now
            };

            // A failed insert returns before the room card, room and card state are written, so
            // nothing is committed.
            if (await _billRoomsServices.Add(dbBillRoom) <= 0)
                return Fail<IssueGuestCardReturnDto>(L.Text["新增入住单房间失败"]);
        }
        else
        {
            //保存登记信息
            switch (issueGuestCardDto.IssueGuestCardMode)
            {
                case IssueGuestCardMode.NoIssueGuestCardChangeRoom or IssueGuestCardMode.IssueGuestCardReNew or IssueGuestCardMode.IssueGuestCardChangeRoom or IssueGuestCardMode.ReIssue:
                    // Each new physical card adds one to MakeCardCount, which the isBad check in
                    // the no-card check-out reads.
                    dbBillRoom.MakeCardCount += 1;
                    // The stay is widened, never narrowed: the earliest check-in and the latest
                    // planned check-out are kept.
                    if (dbBillRoom.InDate > issueGuestCardDto.BillRoom.InDate)
                        dbBillRoom.InDate = issueGuestCardDto.BillRoom.InDate;

                    if (dbBillRoom.PlanOutDate < issueGuestCardDto.BillRoom.PlanOutDate)
                        dbBillRoom.PlanOutDate = issueGuestCardDto.BillRoom.PlanOutDate;
                    break;
                // An extension reuses the card already counted in MakeCardCount, so only the dates
                // are widened. Example: stored PlanOutDate on the 10th, new one on the 12th gives
                // the 12th; a new one on the 9th keeps the 10th.
                case IssueGuestCardMode.IssueGuestCardNew:
                    if (dbBillRoom.InDate > issueGuestCardDto.BillRoom.InDate)
                        dbBillRoom.InDate = issueGuestCardDto.BillRoom.InDate;


                    if (dbBillRoom.PlanOutDate < issueGuestCardDto.BillRoom.PlanOutDate)
                        dbBillRoom.PlanOutDate = issueGuestCardDto.BillRoom.PlanOutDate;
                    break;
            }

            // Operator is overwritten with the current user even on existing rooms, so it records
            // who last changed the room, not who created it.
            dbBillRoom.Operator = _commonServices.GetUserId();
            dbBillRoom.UpdateUser = _commonServices.GetUserId();
            dbBillRoom.UpdateTime = DateTime.Now;
            if (!await _billRoomsServices.Update(dbBillRoom))
                return Fail<IssueGuestCardReturnDto>(L.Text["更新入住单房间失败"]);
        }


        // Runs after the bill room is saved so the status sees the new or changed room; its result
        // is awaited without a check.
        await _billInfoServices.UpdateStatus(issueGuestCardDto.BillInfo.BillNo);

        switch (issueGuestCardDto.IssueGuestCardMode)
        {
            // Only a newly issued card is added to the room's card list; an extension reuses the
            // existing entry.
            case IssueGuestCardMode.NoIssueGuestCardChangeRoom or IssueGuestCardMode.IssueGuestCardReNew or IssueGuestCardMode.IssueGuestCardChangeRoom or IssueGuestCardMode.ReIssue:
                // ReturnCardInternal later deletes this entry using the same four room codes and
                // card code, taken from the make-card record. LayerList on that record is filled
                // from the same LayerCode used here.
                var dbRoomCardCodeList = new RoomCardCodeList
                {
                    BuildingCode = issueGuestCardDto.BillRoom.BuildingCode,
                    LayerCode = issueGuestCardDto.BillRoom.LayerCode,
                    RoomCode = issueGuestCardDto.BillRoom.RoomCode,
                    SubRoomCode = issueGuestCardDto.BillRoom.SubRoomCode,
                    CardCode = issueGuestCardDto.CurrentCardInfo.CardCode,
                    CardType = (byte)CardTypes.Guest,
                    KeyType = issueGuestCardDto.BillRoom.KeyType,
                    UserName = issueGuestCardDto.BillInfo.GuestName,
                    IDType = issueGuestCardDto.BillInfo.IDType,
                    IDCode = issueGuestCardDto.BillInfo.IDCode
                };
                // Failure here rolls back the card return, bill and bill room made earlier in this
                // call.
                if (!await _roomCardCodeListServices.AddRoomCard(dbRoomCardCodeList))
                    return Fail<IssueGuestCardReturnDto>(L.Text["新增房间卡记录失败"]);
                break;
        }


        //把要登记的房间状态更新为占用

        var roomInfo = await _roomInfoServices.Single(r => r.RoomName == issueGuestCardDto.BillRoom.RoomName);
        // The room is found by RoomName, while the bill room was found by its four codes. RoomName
        // must therefore match the room table for the occupancy update to happen.
        if (roomInfo == null)
            return Fail<IssueGuestCardReturnDto>(L.Text["未找到房间信息"]);

        // Planned orders touch only the plan fields, so the room's current occupancy is left
        // alone.
        if (issueGuestCardDto.BillRoom.IsPlanOrder)
        {
            switch (issueGuestCardDto.IssueGuestCardMode)
            {
                case IssueGuestCardMode.NoIssueGuestCardChangeRoom or IssueGuestCardMode.IssueGuestCardReNew or IssueGuestCardMode.IssueGuestCardChangeRoom or IssueGuestCardMode.ReIssue:
                    // A null plan count is treated as 0, so the first planned card gives 1.
                    // ReturnCardInternal subtracts one again for a record whose IsPlanOrder is
                    // true.
                    roomInfo.PlanMakeCardCount ??= 0;
                    roomInfo.PlanMakeCardCount = roomInfo.PlanMakeCardCount + 1;
                    // A null plan date is always replaced. Otherwise the earlier check-in is kept.
                    // Example: a stored 10th and an incoming 8th give the 8th.
                    if (roomInfo.PlanCheckInDate == null || roomInfo.PlanCheckInDate > issueGuestCardDto.BillRoom.InDate) roomInfo.PlanCheckInDate = issueGuestCardDto.BillRoom.InDate;
                    if (roomInfo.PlanCheckOutDate == null || roomInfo.PlanCheckOutDate < issueGuestCardDto.BillRoom.PlanOutDate) roomInfo.PlanCheckOutDate = issueGuestCardDto.BillRoom.PlanOutDate;
                    break;
                case IssueGuestCardMode.IssueGuestCardNew:
                    if (roomInfo.PlanCheckInDate == null || roomInfo.PlanCheckInDate > issueGuestCardDto.BillRoom.InDate) roomInfo.PlanCheckInDate = issueGuestCardDto.BillRoom.InDate;
                    if (roomInfo.PlanCheckOutDate == null || roomInfo.PlanCheckOutDate < issueGuestCardDto.BillRoom.PlanOutDate) roomInfo.PlanCheckOutDate = issueGuestCardDto.BillRoom.PlanOutDate;
                    break;
            }
        }
        else
        {
            switch (issueGuestCardDto.IssueGuestCardMode)
            {
                case IssueGuestCardMode.NoIssueGuestCardChangeRoom or IssueGuestCardMode.IssueGuestCardReNew or IssueGuestCardMode.IssueGuestCardChangeRoom or IssueGuestCardMode.ReIssue:
                    // Only issue modes that create a new card mark the room occupied; an extension
                    // leaves the status as it is.
                    roomInfo.StatusCode = (byte)RoomStatusEnum.Occupy;
                    roomInfo.CurrCardCount ??= 0;
                    // The count must match the number of open guest cards; ReturnCardInternal
                    // subtracts one per return.
                    roomInfo.CurrCardCount = roomInfo.CurrCardCount + 1;
                    if (roomInfo.CheckInDate == null || roomInfo.CheckInDate > issueGuestCardDto.BillRoom.InDate) roomInfo.CheckInDate = issueGuestCardDto.BillRoom.InDate;
                    if (roomInfo.CheckOutDate == null || roomInfo.CheckOutDate < issueGuestCardDto.BillRoom.PlanOutDate) roomInfo.CheckOutDate = issueGuestCardDto.BillRoom.PlanOutDate;
                    // Cleared because the room is occupied again. ReturnCardInternal sets it back
                    // when the card count reaches zero.
                    roomInfo.LastCheckOutDate = null;
                    // CheckInTypeCode, CalcPriceType, BillNo and UsersList follow the latest
                    // issue; ReturnCardInternal clears them when the last card is returned.
                    roomInfo.CheckInTypeCode = issueGuestCardDto.BillInfo.CheckInTypeCode;
                    roomInfo.CalcPriceType = issueGuestCardDto.BillRoom.CalcPriceType;
                    roomInfo.BillNo = issueGuestCardDto.BillRoom.BillNo;
                    //所有创建新房门都会执行更新,此处更新该字段
                    roomInfo.UsersList = issueGuestCardDto.BillInfo.GuestName;
                    break;
                // The same card stays in the room, so CurrCardCount and the status are not
                // changed; only the stay window is widened.
                case IssueGuestCardMode.IssueGuestCardNew:
                    if (roomInfo.CheckInDate == null || roomInfo.CheckInDate > issueGuestCardDto.BillRoom.InDate) roomInfo.CheckInDate = issueGuestCardDto.BillRoom.InDate;
                    if (roomInfo.CheckOutDate == null || roomInfo.CheckOutDate < issueGuestCardDto.BillRoom.PlanOutDate) roomInfo.CheckOutDate = issueGuestCardDto.BillRoom.PlanOutDate;
                    break;
            }
        }

        // The room is saved in every mode, including planned orders, so UpdateTime always moves
        // forward on issue.
        roomInfo.UpdateUser = _commonServices.GetUserId();
        roomInfo.UpdateTime = DateTime.Now;
        if (!await _roomInfoServices.Update(roomInfo))
            return Fail<IssueGuestCardReturnDto>(L.Text["更新房间状态失败"]);

        // Null only if the mode matches no case; every path that reaches the card state update
        // below sets it.
        MakeCardRecord? makeCardRecord = null;
        switch (issueGuestCardDto.IssueGuestCardMode)
        {
            case IssueGuestCardMode.NoIssueGuestCardChangeRoom or IssueGuestCardMode.IssueGuestCardReNew or IssueGuestCardMode.IssueGuestCardChangeRoom or IssueGuestCardMode.ReIssue:

                //保存制卡记录   
                makeCardRecord = new MakeCardRecord
                {
                    //客卡
                    CardCode = issueGuestCardDto.CurrentCardInfo.CardCode,
                    CardTypeCode = (byte)CardTypes.Guest,
                    CardType = "GUEST_CARD",
                    KeyType = issueGuestCardDto.BillRoom.KeyType,
                    CheckInTypeCode = issueGuestCardDto.BillInfo.CheckInTypeCode,
                    //客人信息
                    UserID = issueGuestCardDto.BillInfo.GuestNo,
                    UserName = issueGuestCardDto.BillInfo.GuestName,
                    IDType = issueGuestCardDto.BillInfo.IDType,
                    IDCode = issueGuestCardDto.BillInfo.IDCode,
                    //入住日期
                    CheckInDate = issueGuestCardDto.BillRoom.InDate,
                    CheckOutDate = issueGuestCardDto.BillRoom.PlanOutDate,
                    MakeCardDate = DateTime.Now,
                    BuildingCode = issueGuestCardDto.BillRoom.BuildingCode,
                    LayerList = issueGuestCardDto.BillRoom.LayerCode,
                    RoomCode = issueGuestCardDto.BillRoom.RoomCode,
                    SubRoomCode = issueGuestCardDto.BillRoom.SubRoomCode,
                    RoomName = issueGuestCardDto.BillRoom.RoomName,
                    LockNoList = issueGuestCardDto.BillRoom.LockNo,
                    AreaList = issueGuestCardDto.BillRoom.AreaList,
                    ExtFloorList = issueGuestCardDto.BillRoom.FloorList,
                    ExtRooms = issueGuestCardDto.BillRoom.ExtRooms,
                    ChanelMode = false,
                    CanOpenDBLock = _systemConfig.System_GuestCardCanOpenDBLock == true,
                    BillNo = issueGuestCardDto.BillInfo.BillNo,
                    IsPlanOrder = issueGuestCardDto.BillInfo.IsPlan(),
                    HasConsumeOrders = issueGuestCardDto.IncludeConsumeOrderIsChecked,
                    Remark = issueGuestCardDto.BillRoom.Remark,
                    Operator = _commonServices.GetUserId(),
                    //操作纪要
                    CreateUser = _commonServices.GetUserId(),
                    CreateTime = DateTime.Now
                };

                // Add returns the new identity; zero or less fails the issue before the card state
                // is touched.
                var id = await Add(makeCardRecord);
                if (id <= 0)
                    return Fail<IssueGuestCardReturnDto>(L.Text["新增制卡记录失败"]);
                makeCardRecord.Id = id;
                // AutoCode equals the identity so that card state, consume orders and the returned
                // value can refer to it.
                makeCardRecord.AutoCode = id;
                // Writes only the AutoCode column; its result is not checked.
                await UpdateAutoCode(makeCardRecord);
                break;
            case IssueGuestCardMode.IssueGuestCardNew:
                // An extension takes the card's existing record from the AutoCode the caller
                // supplied.
                makeCardRecord = await Single(m => m.AutoCode == issueGuestCardDto.CurrentCardInfo.AutoCode);

                // The AutoCode from CurrentCardInfo must name an existing record; otherwise the
                // extension fails and the room changes above are not committed.
                if (makeCardRecord == null)
                    return Fail<IssueGuestCardReturnDto>(L.Text["未找到制卡记录"]);

                // Tracking is started before any field is changed, so the edits below are the ones
                // detected.
                Tracking(makeCardRecord);
                //续住只能换离开日期,避免旧预到期误清零
                makeCardRecord.CheckOutDate = issueGuestCardDto.BillRoom.PlanOutDate;
                //通过备注标记过滤掉被更改出住时间的记录
                makeCardRecord.Remark += "ChangeValidTime";
                // Because the marker is appended, a record extended twice carries it twice; a null
                // Remark becomes just the marker.
                makeCardRecord.UpdateUser = _commonServices.GetUserId();
                makeCardRecord.UpdateTime = DateTime.Now;
                // Only CheckOutDate, Remark and the update stamps change; the card code, room and
                // check-in date stay as first issued.
                if (!await Update(makeCardRecord))
                    return Fail<IssueGuestCardReturnDto>(L.Text["更新制卡记录失败"]);
                break;
        }


        //4.更新卡片状态	
        if (!await _cardStateServices.UpdateCardInfo(new CardState
            { CardCode = issueGuestCardDto.CurrentCardInfo.CardCode, State = 1, LastMakeCardAutoCode = makeCardRecord.AutoCode }))
            return Fail<IssueGuestCardReturnDto>(L.Text["更新卡片信息失败"]);

        //5.如果有明细同步保存明细
        if (issueGuestCardDto is { IncludeConsumeOrderIsChecked: true })
            if (issueGuestCardDto.ConsumeOrderTimes is { Count: > 0 })
            {
                // Every consume order time gets the record's AutoCode. For an extension this is
                // the existing record's code, so the orders attach to the original card issue.
                issueGuestCardDto.ConsumeOrderTimes.ForEach(c =>
                {
                    //AutoCode用于关联入住单
                    c.AutoCode = makeCardRecord.AutoCode;
                });

                // Runs inside the same transaction, so a failure here also undoes the card state,
                // record and room changes.
                var cardConsumeOrderTimesRes = await _cardConsumeOrdersServices.AddOrUpdateConsumeOrderTimes(issueGuestCardDto.ConsumeOrderTimes);
                if (!cardConsumeOrderTimesRes.Succeeded)
                    return Fail<IssueGuestCardReturnDto>(cardConsumeOrderTimesRes.Errors);
            }


        // The audit is written after the commit, so it is not undone with this transaction.
        tran.CommitTran();

        // The dto is serialized after all the writes above, so the audit shows the generated bill
        // number and the linked consume orders.
        await _sysLogServices.AuditOther(nameof(MakeCardRecordServices), JsonHelper.ToJson(issueGuestCardDto), "IssueGuestCard", nameof(IssueGuestCard));

        // For an extension, AutoCode is the existing record's code, not a new one.
        return Success(new IssueGuestCardReturnDto { BillNo = issueGuestCardDto.BillInfo.BillNo, AutoCode = makeCardRecord.AutoCode });
    }


    /// <summary>
    ///     发非客卡
    /// </summary>
    /// <returns></returns>
    public async Task<ResultDto<NoIssueGuestCardReturnDto>> NoIssueGuestCard(NoIssueGuestCardDto noIssueGuestCardDto)
    {
        // Check-in without a card: this updates the bill and room but creates no card record and
        // no card state.
        using var tran = UnitOfWorkManage.BeginTran();

        // Only NoIssueGuestCardChangeRoom closes a previous stay, and it uses OldBillRoom. Unlike
        // IssueGuestCard, no card is returned first, because this path holds no card.
        if (noIssueGuestCardDto.IssueGuestCardMode == IssueGuestCardMode.NoIssueGuestCardChangeRoom)
        {
            //旧房如果还有其他卡就该退订这个房间
            var returnRes = await CheckOutBillRoomWithOutCardInternal(noIssueGuestCardDto.OldBillRoom);
            // A failure stops before the new bill is created, and the transaction is disposed
            // without a commit.
            if (!returnRes.Succeeded)
                return Fail<NoIssueGuestCardReturnDto>(returnRes.Errors);
        }


        //保存登记信息
        if (string.IsNullOrWhiteSpace(noIssueGuestCardDto.BillInfo.BillNo))
        {
            // As in IssueGuestCard, the new number is written into the dto and reused for the bill
            // room and the returned value.
            var newBillNo = await _lastBillNoServices.GetBillNo();
            noIssueGuestCardDto.BillInfo.BillNo = newBillNo.BillNo();
            noIssueGuestCardDto.BillInfo.Locked = false;
            noIssueGuestCardDto.BillInfo.Operator = _commonServices.GetUserId();
            noIssueGuestCardDto.BillInfo.CreateUser = _commonServices.GetUserId();
            noIssueGuestCardDto.BillInfo.CreateTime = DateTime.Now;
            // A non-positive result from Add counts as failure.
            if (await _billInfoServices.Add(noIssueGuestCardDto.BillInfo) <= 0)
                return Fail<NoIssueGuestCardReturnDto>(L.Text["新增入住单失败"]);
        }
        else
        {
            // An unknown bill number fails instead of creating a new bill.
            var dbBillInfo = await _billInfoServices.Single(b => b.BillNo == noIssueGuestCardDto.BillInfo.BillNo);
            if (dbBillInfo == null)
                return Fail<NoIssueGuestCardReturnDto>(L.Text["入住单不存在"]);
            //设置默认值
            dbBillInfo.GuestNo ??= noIssueGuestCardDto.BillInfo.GuestNo;
            // Stored guest fields are kept; only null ones take the incoming values.
            dbBillInfo.GuestName ??= noIssueGuestCardDto.BillInfo.GuestName;
            dbBillInfo.IDType ??= noIssueGuestCardDto.BillInfo.IDType;
            dbBillInfo.IDCode ??= noIssueGuestCardDto.BillInfo.IDCode;
            dbBillInfo.UpdateUser = _commonServices.GetUserId();
            dbBillInfo.UpdateTime = DateTime.Now;
            if (!await _billInfoServices.Update(dbBillInfo))
                return Fail<NoIssueGuestCardReturnDto>(L.Text["更新入住单失败"]);
        }


        //默认是按照新单登记
        noIssueGuestCardDto.BillRoom.BillNo = noIssueGuestCardDto.BillInfo.BillNo;
        // The bill room key is the bill number plus the four room codes, the same key
        // IssueGuestCard uses, so both methods can share one bill room.
        var dbBillRoom = await _billRoomsServices.Single(b => b.BillNo == noIssueGuestCardDto.BillRoom.BillNo && b.BuildingCode == noIssueGuestCardDto.BillRoom.BuildingCode && b.LayerCode == noIssueGuestCardDto.BillRoom.LayerCode && b.RoomCode == noIssueGuestCardDto.BillRoom.RoomCode && b.SubRoomCode == noIssueGuestCardDto.BillRoom.SubRoomCode);
        // A new bill room starts with MakeCardCount 0 and CheckInWithOutCard 1. The balance test
        // in CheckOutBillRoomWithOutCardInternal therefore gives 0 + 1 - 0 - 0 = 1 for this stay.
        if (dbBillRoom == null)
        {
            //保存登记信息
            dbBillRoom = new BillRooms
            {
                BillNo = noIssueGuestCardDto.BillRoom.BillNo,
                //房号信息
                BuildingCode = noIssueGuestCardDto.BillRoom.BuildingCode,
                LayerCode = noIssueGuestCardDto.BillRoom.LayerCode,
                RoomCode = noIssueGuestCardDto.BillRoom.RoomCode,
                SubRoomCode = noIssueGuestCardDto.BillRoom.SubRoomCode,
                RoomName = noIssueGuestCardDto.BillRoom.RoomName,
                RoomTypeId = noIssueGuestCardDto.BillRoom.RoomTypeId,
                Price = noIssueGuestCardDto.BillRoom.Price,
                CalcPriceType = noIssueGuestCardDto.BillRoom.CalcPriceType,
                //入退时间
                InDate = noIssueGuestCardDto.BillRoom.InDate,
                PlanOutDate = noIssueGuestCardDto.BillRoom.PlanOutDate,
                RealOutDate = null,
                // 卡数量
                MakeCardCount = 0,
                ReturnCardCount = 0,
                CheckInWithOutCard = 1,
                CheckOutWithOutCard = 0,
                Status = (byte)(noIssueGuestCardDto.BillRoom.IsPlanOrder ? 3 : 0),
                // 关联房间
                ExtRooms = noIssueGuestCardDto.BillRoom.ExtRooms,
                ExtRoomsLockNoList = noIssueGuestCardDto.BillRoom.ExtRoomsLockNoList,
                Area1 = noIssueGuestCardDto.BillRoom.Area1,
                Area2 = noIssueGuestCardDto.BillRoom.Area2,
                FloorList = noIssueGuestCardDto.BillRoom.FloorList,
                Operator = _commonServices.GetUserId(),
                Remark = noIssueGuestCardDto.BillRoom.Remark,
                PhoneNumber = noIssueGuestCardDto.BillRoom.PhoneNumber,
                CreateUser = _commonServices.GetUserId(),
                CreateTime = DateTime.Now
            };

            // Failure here returns before the room is updated.
            if (await _billRoomsServices.Add(dbBillRoom) <= 0)
                return Fail<NoIssueGuestCardReturnDto>(L.Text["新增入住单房间失败"]);
        }
        else
        {
            //保存登记信息
            switch (noIssueGuestCardDto.IssueGuestCardMode)
            {
                // ReIssue is not listed here, so for it an existing bill room gets only the
                // operator and update stamps.
                case IssueGuestCardMode.NoIssueGuestCardChangeRoom or IssueGuestCardMode.IssueGuestCardReNew or IssueGuestCardMode.IssueGuestCardChangeRoom:
                    // CheckInWithOutCard plays the part of MakeCardCount for stays without a card,
                    // and the isBad balance check reads it.
                    dbBillRoom.CheckInWithOutCard += 1;
                    if (dbBillRoom.InDate > noIssueGuestCardDto.BillRoom.InDate)
                        dbBillRoom.InDate = noIssueGuestCardDto.BillRoom.InDate;

                    if (dbBillRoom.PlanOutDate < noIssueGuestCardDto.BillRoom.PlanOutDate)
                        dbBillRoom.PlanOutDate = noIssueGuestCardDto.BillRoom.PlanOutDate;
                    break;
                // No counter changes on an extension, so the card-less balance stays as it was.
                case IssueGuestCardMode.IssueGuestCardNew:
                    if (dbBillRoom.InDate > noIssueGuestCardDto.BillRoom.InDate)
                        dbBillRoom.InDate = noIssueGuestCardDto.BillRoom.InDate;


                    if (dbBillRoom.PlanOutDate < noIssueGuestCardDto.BillRoom.PlanOutDate)
                        dbBillRoom.PlanOutDate = noIssueGuestCardDto.BillRoom.PlanOutDate;
                    break;
            }

            // Applied for every mode, including ones matching neither case.
            dbBillRoom.Operator = _commonServices.GetUserId();
            dbBillRoom.UpdateUser = _commonServices.GetUserId();
            dbBillRoom.UpdateTime = DateTime.Now;
            if (!await _billRoomsServices.Update(dbBillRoom))
                return Fail<NoIssueGuestCardReturnDto>(L.Text["更新入住单房间失败"]);
        }


        // Called after the bill room is saved so the bill status reflects it; the result is not
        // checked.
        await _billInfoServices.UpdateStatus(noIssueGuestCardDto.BillInfo.BillNo);

        //把要登记的房间状态更新为占用

        var roomInfo = await _roomInfoServices.Single(r => r.RoomName == noIssueGuestCardDto.BillRoom.RoomName);
        // As in IssueGuestCard, the room is matched by RoomName only.
        if (roomInfo == null)
            return Fail<NoIssueGuestCardReturnDto>(L.Text["未找到房间信息"]);

        // A planned order only widens the plan dates and does not change the card count.
        if (noIssueGuestCardDto.BillRoom.IsPlanOrder)
        {
            // Only the plan window is widened; PlanMakeCardCount is not changed because no card is
            // made.
            if (roomInfo.PlanCheckInDate == null || roomInfo.PlanCheckInDate > noIssueGuestCardDto.BillRoom.InDate) roomInfo.PlanCheckInDate = noIssueGuestCardDto.BillRoom.InDate;
            if (roomInfo.PlanCheckOutDate == null || roomInfo.PlanCheckOutDate < noIssueGuestCardDto.BillRoom.PlanOutDate) roomInfo.PlanCheckOutDate = noIssueGuestCardDto.BillRoom.PlanOutDate;
        }
        else
        {
            switch (noIssueGuestCardDto.IssueGuestCardMode)
            {
                // Marks the room occupied without a card count, so it stays occupied until a
                // card-less check-out closes it.
                case IssueGuestCardMode.NoIssueGuestCardChangeRoom or IssueGuestCardMode.IssueGuestCardReNew or IssueGuestCardMode.IssueGuestCardChangeRoom:
                    // No CurrCardCount increase here, because no card exists.
                    roomInfo.StatusCode = (byte)RoomStatusEnum.Occupy;
                    if (roomInfo.CheckInDate == null || roomInfo.CheckInDate > noIssueGuestCardDto.BillRoom.InDate) roomInfo.CheckInDate = noIssueGuestCardDto.BillRoom.InDate;
                    if (roomInfo.CheckOutDate == null || roomInfo.CheckOutDate < noIssueGuestCardDto.BillRoom.PlanOutDate) roomInfo.CheckOutDate = noIssueGuestCardDto.BillRoom.PlanOutDate;
                    // Cleared so the occupied room no longer shows a finished stay.
                    roomInfo.LastCheckOutDate = null;
                    roomInfo.CheckInTypeCode = noIssueGuestCardDto.BillInfo.CheckInTypeCode;
                    roomInfo.CalcPriceType = noIssueGuestCardDto.BillRoom.CalcPriceType;
                    // The room now points at this bill, which the auto check-out query uses to
                    // select rooms with a non-null BillNo.
                    roomInfo.BillNo = noIssueGuestCardDto.BillRoom.BillNo;
                    //所有创建新房门都会执行更新,此处更新该字段
                    roomInfo.UsersList = noIssueGuestCardDto.BillInfo.GuestName;
                    break;
                // Only the dates widen on an extension. A mode matching neither case leaves the
                // status, dates and bill link unchanged.
                case IssueGuestCardMode.IssueGuestCardNew:
                    if (roomInfo.CheckInDate == null || roomInfo.CheckInDate > noIssueGuestCardDto.BillRoom.InDate) roomInfo.CheckInDate = noIssueGuestCardDto.BillRoom.InDate;
                    if (roomInfo.CheckOutDate == null || roomInfo.CheckOutDate < noIssueGuestCardDto.BillRoom.PlanOutDate) roomInfo.CheckOutDate = noIssueGuestCardDto.BillRoom.PlanOutDate;
                    break;
            }
        }


        // The update stamps are written in every branch, so the room is saved even when nothing
        // else changed.
        roomInfo.UpdateUser = _commonServices.GetUserId();
        roomInfo.UpdateTime = DateTime.Now;
        if (!await _roomInfoServices.Update(roomInfo))
            return Fail<NoIssueGuestCardReturnDto>(L.Text["更新房间状态失败"]);

        // The commit comes before the audit, so the audit write is not part of this transaction.
        tran.CommitTran();
        await _sysLogServices.AuditOther(nameof(MakeCardRecordServices), JsonHelper.ToJson(noIssueGuestCardDto), "NoIssueGuestCard", nameof(NoIssueGuestCard));

        // Only the bill number is returned, because no make-card record exists for a stay without
        // a card.
        return Success(new NoIssueGuestCardReturnDto { BillNo = noIssueGuestCardDto.BillInfo.BillNo });
    }
}
