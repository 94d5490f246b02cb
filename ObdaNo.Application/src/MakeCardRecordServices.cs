/*
 * Keeps the card-making records of a room-card system and links them to card states, rooms, bills
 * and bill rooms. Every card type is issued through one routine: it first returns the card through
 * ReturnCardInternal, then inserts the new record, copies its id into AutoCode, and points the
 * card state at it. Lost and un-lost cards wrap that routine in an outer transaction and then
 * adjust the earlier record, the guest's issued flag, and the room. Checkout without card returns
 * each still-open guest card of a bill room, or else updates the bill room, bill and room status
 * directly; a scheduled method applies it to rooms past their checkout date. A further query finds
 * which users held a card at each lock-opening time.
 */
#region

using Application;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Application.Contracts;
using ObdaNo.Application.Contracts.Dtos.BillRooms;
using ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos;
using ObdaNo.Application.Contracts.Dtos.MakeCardRecord;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Dtos.ConsumeServices;
using ObdaNo.Domain.Model.Dtos.QueryReports;
using ObdaNo.Domain.Model.Dtos.RoomInfo;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using ObdaNo.Domain.Shared;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.Localization;
using Infrastructure.Shared.Helpers;
using Serilog;
using Z.ExtensionMethods.VB;
using IBaseServices = Application.Contracts.IBaseServices<ObdaNo.Domain.Model.Entities.MakeCardRecord>;
#endregion

namespace ObdaNo.Application;

/// <summary>
///     制卡记录服务实现
/// </summary>
public partial class MakeCardRecordServices : BaseServices<MakeCardRecord>, IMakeCardRecordServices, IBaseServices, ITransient, IPrivateDependency, IDynamicApiController
{
    /// <summary>
    /// The repository is held here for its own queries, and it is also handed to the base class,
    /// which the inherited Single, Query, Add and Update calls use.
    /// </summary>
    private IMakeCardRecordRepository _makeCardRecordRepository;
    private IRoomInfoServices _roomInfoServices;
    private ICardStateServices _cardStateServices;
    private IRoomCardCodeListServices _roomCardCodeListServices;
    private ICardUsersInfoServices _cardUsersInfoServices;
    private ILastBillNoServices _lastBillNoServices;
    private IBillInfoServices _billInfoServices;
    private IBillRoomsServices _billRoomsServices;
    private ICardConsumeOrdersServices _cardConsumeOrdersServices;
    private IKeyCardReplaceNoServices _keyCardReplaceNoServices;
    private ICommonServices _commonServices;
    private SystemConfig _systemConfig;
    private ISysLogServices _sysLogServices;

    /// <summary>
    /// All collaborators arrive through dependency injection and are only stored here. No work or
    /// validation happens in the constructor.
    /// </summary>
    public MakeCardRecordServices(IMakeCardRecordRepository makeCardRecordRepository, IRoomInfoServices roomInfoServices, ICardStateServices cardStateServices,
        IRoomCardCodeListServices roomCardCodeListServices, ICardUsersInfoServices cardUsersInfoServices, ILastBillNoServices lastBillNoServices,
        IBillInfoServices billInfoServices, IBillRoomsServices billRoomsServices, ICardConsumeOrdersServices cardConsumeOrdersServices,
        IKeyCardReplaceNoServices keyCardReplaceNoServices, ICommonServices commonServices, SystemConfig systemConfig, ISysLogServices sysLogServices)
        : base(makeCardRecordRepository)
    {
        _makeCardRecordRepository = makeCardRecordRepository;
        _roomInfoServices = roomInfoServices;
        _cardStateServices = cardStateServices;
        _roomCardCodeListServices = roomCardCodeListServices;
        _cardUsersInfoServices = cardUsersInfoServices;
        _lastBillNoServices = lastBillNoServices;
        _billInfoServices = billInfoServices;
        _billRoomsServices = billRoomsServices;
        _cardConsumeOrdersServices = cardConsumeOrdersServices;
        _keyCardReplaceNoServices = keyCardReplaceNoServices;
        _commonServices = commonServices;
        _systemConfig = systemConfig;
        _sysLogServices = sysLogServices;
    }

    /// <summary>
    ///     查询制卡记录
    /// </summary>
    public async Task<ResultDto<PagerDto<MakeCardRecord>>> GetMakeCardRecord(QueryDto<MakeCardRecordQueryModel> queryDto)
    {
        // Filtering and paging are done entirely by the repository from the query model and the
        // pagination model.
        var pager = await _makeCardRecordRepository.GetMakeCardRecord(queryDto.QueryModel, queryDto.PaginationModel);
        return Success(pager);
    }

    /// <summary>
    ///     无卡退房
    /// </summary>
    private async Task<ResultDto<bool>> CheckOutBillRoomWithOutCardInternal(BillRoomDto billRoomDto)
    {
        // When the caller gives no bill number, the last bill room found for the dto supplies it,
        // and the passed dto is changed in place. A failed lookup or a missing bill room ends the
        // checkout with a failure.
        if (string.IsNullOrWhiteSpace(billRoomDto.BillNo))
        {
            var getRes = await _billRoomsServices.GetLastBillRooms(billRoomDto);
            if (!getRes.Succeeded)
                return Fail<bool>(getRes.Errors);

            if (getRes.Data == null)
                return Fail<bool>(L.Text["未找到入住单号"]);

            billRoomDto.BillNo = getRes.Data.BillNo;
        }


        // Only records for card type 1 with this bill number and room name are considered. Type 17
        // records are not included.
        var getBillRoomMakeCardRecordRes = await GetBillRoomMakeCardRecord(billRoomDto);
        if (!getBillRoomMakeCardRecordRes.Succeeded)
            return Fail<bool>(getBillRoomMakeCardRecordRes.Errors);


        var makeCardRecords = getBillRoomMakeCardRecordRes.Data;
        // isBad can only become true when every record already has a return, lost-order or disable
        // date. In that case the room and the dto's counters are checked for signs that cards are
        // still out.
        var isBad = false;
        if (makeCardRecords.Count > 0)
        {
            //防治因为无卡退房清空配置SQL后未及时处理未能提交给服务器了造成异常数据
            if (makeCardRecords.Count(m => m.ReturnCardDate is not null || m.LostOrderDate is not null || m.DisableDate is not null) == makeCardRecords.Count)
            {
                // The room is looked up by name alone. The counter check below treats null as 0.
                // Example: MakeCardCount 3 + CheckInWithOutCard 0 - ReturnCardCount 1 -
                // CheckOutWithOutCard 1 = 1, which is above 0, so the data is flagged.
                var roomInfo = await _roomInfoServices.Single(r => r.RoomName == billRoomDto.RoomName);
                if (roomInfo != null)
                {
                    // A room with status 1 is flagged for any CurrCardCount other than 0. A null
                    // count also compares as not equal to 0.
                    if (roomInfo.StatusCode != null && roomInfo.StatusCode == 1)
                        if (roomInfo.CurrCardCount != 0)
                            isBad = true;
                }

                //防治因为无卡退房清空配置SQL后未及时处理未能提交给服务器了造成异常数据
                if ((billRoomDto.MakeCardCount ?? 0) + (billRoomDto.CheckInWithOutCard ?? 0) - (billRoomDto.ReturnCardCount ?? 0) - (billRoomDto.CheckOutWithOutCard ?? 0) > 0) isBad = true;

                // The anomaly is only logged here. Its effect is that the direct update path below
                // is taken instead of returning cards.
                if (isBad) Log.Error("检测到数据异常:roomInfo=" + (roomInfo != null ? JsonHelper.ToJson(roomInfo) : null) + ",billRoomDto=" + JsonHelper.ToJson(billRoomDto));
            }
        }

        // With records present and no anomaly, only the records that have none of the three dates
        // are returned with state 4. If all records are already closed, nothing is returned and
        // the result is still true.
        if (makeCardRecords.Count > 0 && !isBad)
        {
            foreach (var item in makeCardRecords)
            {
                if (item.ReturnCardDate is null && item.LostOrderDate is null && item.DisableDate is null)
                {
                    var returnCardDto = new ReturnCardDto
                    {
                        CardCode = item.CardCode,
                        CardState = 4,
                        IsCardOperate = false,
                        ChangeValidTime = false,
                        SetUserStateLeaved = true,
                        UpdateUserState = true
                    };

                    // The first failing return stops the loop and becomes the result. Cards
                    // returned earlier in the loop stay changed within the caller's transaction.
                    var returnCardRes = await ReturnCardInternal(returnCardDto);
                    if (!returnCardRes.Succeeded)
                        return Fail<bool>(returnCardRes.Errors);
                }
            }

            return Success(true);
        }

        //因为登记房间信息的时候因为卡号重复而失败回滚了,不进行其他操作,所以没有对应的制卡记录数据,为了更新房间信息,从billRoomDto中获取三要素更新
        await _billRoomsServices.UpdateBillRoom(new UpdateBillRoomDto
            { BillNo = billRoomDto.BillNo, IsPlanOrder = billRoomDto.IsPlanOrder, BuildingCode = billRoomDto.BuildingCode, LayerCode = billRoomDto.LayerCode, RoomCode = billRoomDto.RoomCode, SubRoomCode = billRoomDto.SubRoomCode, IsCardOperate = false });
        //更新帐单信息
        await _billInfoServices.UpdateStatus(billRoomDto.BillNo);
        // This path runs when no record exists or an anomaly was found. The bill room, bill status
        // and room status are updated straight from the dto's fields.
        await _roomInfoServices.UpdateRoomStatusToCheckOut(new UpdateRoomStatusToCheckOutDto
            { BillNo = billRoomDto.BillNo, IsPlanOrder = billRoomDto.IsPlanOrder, BuildingCode = billRoomDto.BuildingCode, LayerCode = billRoomDto.LayerCode, RoomCode = billRoomDto.RoomCode, SubRoomCode = billRoomDto.SubRoomCode });
        return Success(true);
    }

    /// <summary>
    /// The scheduled checkout picks rooms whose CheckOutDate has passed and that still hold a bill
    /// number. With System_EnableAutoCheckOut on, each of those rooms goes through the
    /// checkout-without-card routine in one shared transaction. With it off, the rooms are only
    /// touched.
    /// </summary>
    public async Task AutoCheckOutBillRoomWithOutCard()
    {
        var roomInfos = await _roomInfoServices.Query(r => r.CheckOutDate < DateTime.Now && r.BillNo != null);
        // With no overdue rooms, no transaction is opened.
        if (roomInfos.Count == 0) return;

        if (_systemConfig.System_EnableAutoCheckOut == true)
        {
            using var tran = UnitOfWorkManage.BeginTran();

            foreach (var dbRoomInfo in roomInfos)
            {
                // Rooms whose bill room cannot be found are skipped. The inner results are not
                // inspected, and one commit covers every room.
                var getBillRoomDtoRes = await _billRoomsServices.GetBillRoom(dbRoomInfo.BillNo, dbRoomInfo.RoomName);
                if (getBillRoomDtoRes.Data != null)
                    await CheckOutBillRoomWithOutCardInternal(getBillRoomDtoRes.Data);
            }

            tran.CommitTran();
        }
        else
        {
            // Rooms not updated since their checkout date get UpdateTime set to now. Example:
            // CheckOutDate 10:00 and UpdateTime 09:00, so the room is stamped; on the next run
            // UpdateTime is later than CheckOutDate, and the room is skipped.
            var noActicvities = roomInfos.Where(dbRoomInfo => dbRoomInfo.UpdateTime == null || dbRoomInfo.UpdateTime <= dbRoomInfo.CheckOutDate);
            foreach (var item in noActicvities)
            {
                item.UpdateTime = DateTime.Now;
                await _roomInfoServices.Update(item);
            }
        }
    }

    /// <summary>
    /// Returns every type 1 record of the bill, across all its rooms.
    /// </summary>
    public async Task<List<MakeCardRecord>> GetBillMakeCardRecord(string billNo)
    {
        return await Query(m => m.BillNo == billNo && m.CardTypeCode == 1);
    }

    /// <summary>
    /// This is the per-room version used by the checkout routine, matching on bill number, card
    /// type 1 and room name.
    /// </summary>
    public async Task<ResultDto<List<MakeCardRecord>>> GetBillRoomMakeCardRecord(BillRoomDto billRoomDto)
    {
        var makeCardRecords = await Query(m => m.BillNo == billRoomDto.BillNo && m.CardTypeCode == 1 && m.RoomName == billRoomDto.RoomName);
        return Success(makeCardRecords);
    }

    #region 员工卡/锁设置卡

    /// <summary>
    ///     制特殊卡
    /// </summary>
    private async Task<ResultDto<int>> AddMakeSpecialCardRecord(MakeCardRecord makeCardRecord, bool useTran = true) // 添加参数来控制事务
    {
        // 根据useTran参数决定是否开启事务
        var tran = UnitOfWorkManage.BeginTran(useTran);
        // All steps below must succeed together; an early failure return rolls back the
        // transaction when this method opened it.
        try
        {
            // Returning the card first with state 0 and IsCardOperate true closes whatever record
            // the card state last pointed to, before the new record is added.
            var returnCardDto = new ReturnCardDto
            {
                CardCode = makeCardRecord.CardCode,
                CardState = 0,
                IsCardOperate = true,
                ChangeValidTime = false,
                SetUserStateLeaved = true,
                UpdateUserState = true
            };

            var returnCardRes = await ReturnCardInternal(returnCardDto);
            if (!returnCardRes.Succeeded)
            {
                tran.RollbackTran(useTran);
                return returnCardRes;
            }


            // A caller-supplied MakeCardDate is kept. The operator and creator are always the
            // current user.
            makeCardRecord.MakeCardDate ??= DateTime.Now;
            makeCardRecord.Operator = _commonServices.GetUserId();
            makeCardRecord.CreateUser = _commonServices.GetUserId();
            makeCardRecord.CreateTime = DateTime.Now;
            // The id returned by Add becomes both Id and AutoCode. UpdateAutoCode then writes
            // AutoCode back, because the insert happened before the value was known.
            var id = await Add(makeCardRecord);
            makeCardRecord.Id = id;
            makeCardRecord.AutoCode = id;
            //更新自动号
            await UpdateAutoCode(makeCardRecord);

            // Setting state 1 and LastMakeCardAutoCode to the new record is what lets a later
            // ReturnCardInternal find and close this record.
            var updateCardRes = await _cardStateServices.UpdateCardInfo(new CardState
            {
                CardCode = makeCardRecord.CardCode, State = 1, LastMakeCardAutoCode = makeCardRecord.AutoCode
            });

            if (!updateCardRes)
            {
                tran.RollbackTran(useTran);
                return Fail<int>(L.Text["更新卡片信息失败"]);
            }


            //协商更新对应卡的更换号码
            if (makeCardRecord != null)
                if (makeCardRecord.CardTypeCode.HasValue)
                    if (makeCardRecord.ReplaceNo != null)
                    {
                        //管理卡/普通卡/紧急卡
                        var updateReplaceNoRes = await _keyCardReplaceNoServices.UpdateReplaceNo(new UpdateReplaceNoDto
                        {
                            CardTypeCode = makeCardRecord.CardTypeCode.Value, RoomName = makeCardRecord.RoomName, ReplaceNo = makeCardRecord.ReplaceNo.Value
                        });
                        // The replace number is updated only when the record has both a card type
                        // and a ReplaceNo. A failure here rolls back the record and the card state
                        // written above.
                        if (!updateReplaceNoRes.Succeeded)
                        {
                            tran.RollbackTran(useTran);
                            return Fail<int>(updateReplaceNoRes.Errors);
                        }
                    }


            // With useTran false, the commit and rollback calls pass false as well, so the
            // caller's outer transaction decides the outcome.
            tran.CommitTran(useTran);

            return Success(makeCardRecord.AutoCode);
        }
        catch (Exception)
        {
            // The exception is rethrown after rollback. The public wrappers catch it, audit it and
            // turn it into a failed result.
            tran.RollbackTran(useTran);
            throw;
        }
    }


    /// <summary>
    ///     制作安装卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeInstallCard(MakeCardRecord makeCardRecord)
    {
        // Each public card-making method is a thin wrapper around AddMakeSpecialCardRecord. A
        // success is audited as an add, a failed result as a failure with its errors, and an
        // exception as an exception with a failed result.
        try
        {
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord);

            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);

            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }

    /// <summary>
    ///     制作备用卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeBackupCard(MakeCardRecord makeCardRecord)
    {
        try
        {
            // The backup card goes through the same insert and card-state steps as every other
            // special card. It differs only in the record the caller fills in.
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord);
            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);

            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }

    /// <summary>
    ///     制客卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeClientCardRecord(MakeCardRecord makeCardRecord)
    {
        try
        {
            // A guest card is made by the shared routine as well. Room counts and the bill are not
            // touched on this path; they change only when a card is returned.
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord);
            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);
            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }

    /// <summary>
    ///     制管理卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeMasterCardRecord(MakeCardRecord makeCardRecord)
    {
        try
        {
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord);
            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);
            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }

    /// <summary>
    ///     制作紧急卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeEmergencyCardRecord(MakeCardRecord makeCardRecord)
    {
        try
        {
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord);
            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);
            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }

    /// <summary>
    ///     制作楼栋卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeBuildingCardRecord(MakeCardRecord makeCardRecord)
    {
        try
        {
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord);
            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);
            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }

    /// <summary>
    ///     制作楼层卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeLayerCardRecord(MakeCardRecord makeCardRecord)
    {
        try
        {
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord);
            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);
            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }


    /// <summary>
    ///     制作员工卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeEmpCardRecord(MakeCardRecord makeCardRecord)
    {
        try
        {
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord);

            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);
            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }

    /// <summary>
    ///     制作电梯卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeElevatorCardRecord(MakeCardRecord makeCardRecord)
    {
        try
        {
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord);
            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);

            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }

    /// <summary>
    ///     制作数据卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeDataCardRecord(MakeCardRecord makeCardRecord)
    {
        try
        {
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord);

            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);
            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }


    /// <summary>
    ///     制作调时卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeAdustTimeCardRecord(MakeCardRecord makeCardRecord)
    {
        try
        {
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord);

            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);
            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }

    /// <summary>
    ///     制作发卡机维护卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeManageCardRecord(MakeCardRecord makeCardRecord)
    {
        try
        {
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord);

            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);

            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }

    /// <summary>
    ///     制作结账卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeCheckoutCardRecord(MakeCardRecord makeCardRecord)
    {
        try
        {
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord);

            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);
            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }

    /// <summary>
    ///     制作房间锁设置卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeLockSettingCardRecord(MakeCardRecord makeCardRecord)
    {
        try
        {
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord);

            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);
            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }

    /// <summary>
    /// Same audit wrapper as the other card types. It has no summary of its own.
    /// </summary>
    public async Task<ResultDto<int>> AddMakeAreaSettingCardRecord(MakeCardRecord makeCardRecord)
    {
        try
        {
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord);
            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);
            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }


    /// <summary>
    ///     制作清除区域卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeClearAreaSettingCardRecord(MakeCardRecord makeCardRecord)
    {
        try
        {
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord);
            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);
            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }

    /// <summary>
    ///     制作允许外出卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeInNetCardRecord(MakeCardRecord makeCardRecord)
    {
        try
        {
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord);
            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);

            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }

    /// <summary>
    ///     制作禁止外出卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeExitNetCardRecord(MakeCardRecord makeCardRecord)
    {
        try
        {
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord);
            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);

            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }
    #endregion

    /// <summary>
    ///     制作挂失卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeLostCardRecord(MakeCardRecord makeCardRecord)
    {
        // A lost card is handled in two steps under one outer transaction: a replacement record is
        // made, then the lost card is returned with state 2.
        using var tran = UnitOfWorkManage.BeginTran();
        try
        {
            // If making the new card failed, the work is rolled back and the lost card is not
            // marked.
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord, false);

            // On failure, the rollback happens before the audit, and the failed result is returned
            // unchanged.
            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
            {
                tran.RollbackTran();
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);
                return makeResult;
            }

            // The guest's issued flag is reset only in the DBLock and WirelessLock run modes.
            // IDDate is used as the AutoCode of the lost card's record.
            if (_systemConfig.AppRunMode is AppRunMode.DBLock or AppRunMode.WirelessLock)
            {
                //挂失操作:要把挂失对应卡片的客人是否领过卡的设置为未领取
                var dbMakeCardRecord = await Single(m => m.AutoCode == makeCardRecord.IDDate);
                // Only card types 1 or 17 reset the flag. A shallow copy taken before the edit
                // gives the audit a before-and-after pair.
                if (dbMakeCardRecord is { CardTypeCode: 1 or 17 }) //标识是客卡
                {
                    var dbCardUsersInfo = await _cardUsersInfoServices.Single(c => c.UserID == dbMakeCardRecord.UserID);
                    if (dbCardUsersInfo != null)
                    {
                        //做更改前的快照数据
                        var edit = dbCardUsersInfo.ShallowCopy();

                        //是否领取过卡的记录的用户的
                        dbCardUsersInfo.IssuedCard = false;
                        dbCardUsersInfo.UpdateUser = _commonServices.GetUserId();
                        dbCardUsersInfo.UpdateTime = DateTime.Now;
                        await _cardUsersInfoServices.Update(dbCardUsersInfo);

                        await _sysLogServices.AuditUpdate(nameof(MakeCardRecordServices), edit, dbCardUsersInfo);
                    }
                }
            }


            // State 2 makes ReturnCardInternal stamp LostCardDate on the lost card's last record.
            // SetUserStateLeaved is false here, unlike the other return calls.
            var returnCardDto = new ReturnCardDto
            {
                CardCode = makeCardRecord.LostCardCode,
                CardState = 2,
                IsCardOperate = true,
                ChangeValidTime = false,
                SetUserStateLeaved = false,
                UpdateUserState = true
            };

            var returnCardRes = await ReturnCardInternal(returnCardDto);
            // A failed return ends the method before the commit, and its result replaces the
            // result of making the new card.
            if (!returnCardRes.Succeeded)
                return returnCardRes;

            // The result of making the new card is returned only after both steps succeed and the
            // commit runs.
            tran.CommitTran();
            return makeResult;
        }
        catch (Exception ex)
        {
            tran.RollbackTran();
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }

    /// <summary>
    ///     制作解挂卡
    /// </summary>
    public async Task<ResultDto<int>> AddMakeUnLostCardRecord(MakeCardRecord makeCardRecord)
    {
        try
        {
            // The transaction is declared inside the try, so the catch block below runs after it
            // has gone out of scope and makes no rollback call of its own.
            using var tran = UnitOfWorkManage.BeginTran();

            // As in the lost-card flow, a failed result is audited and stops the restore steps
            // below.
            var makeResult = await AddMakeSpecialCardRecord(makeCardRecord, false);
            if (makeResult.Succeeded)
                await _sysLogServices.AuditAdd(nameof(MakeCardRecordServices), makeCardRecord);
            else
            {
                tran.RollbackTran();
                await _sysLogServices.AuditFail(nameof(MakeCardRecordServices), makeCardRecord, makeResult.Errors);
                return makeResult;
            }

            // IDDate again names the AutoCode of the earlier lost record. A missing record skips
            // every step that depends on it.
            var unlossMakeCardRecord = await Single(m => m.AutoCode == makeCardRecord.IDDate);

            // In the two lock modes, the guest of a card with type 1 or 17 gets IssuedCard set
            // back to true, mirroring the lost-card flow.
            if (_systemConfig.AppRunMode is AppRunMode.DBLock or AppRunMode.WirelessLock)
                if (unlossMakeCardRecord is { CardTypeCode: 1 or 17 }) //标识是客卡
                {
                    //解挂操作:要把挂失对应卡片的客人是否领过卡的设置为领取过
                    var dbCardUsersInfo = await _cardUsersInfoServices.Single(c => c.UserID == unlossMakeCardRecord.UserID);
                    if (dbCardUsersInfo != null)
                    {
                        //做更改前的快照数据
                        var edit = dbCardUsersInfo.ShallowCopy();

                        //是否领取过卡的记录的用户的
                        dbCardUsersInfo.IssuedCard = true;
                        dbCardUsersInfo.UpdateUser = _commonServices.GetUserId();
                        dbCardUsersInfo.UpdateTime = DateTime.Now;
                        await _cardUsersInfoServices.Update(dbCardUsersInfo);
                        await _sysLogServices.AuditUpdate(nameof(MakeCardRecordServices), edit, dbCardUsersInfo);
                    }
                }


            // The lost card's state is set straight back to 1. Its result is not checked, and a
            // missing state row is skipped.
            var cardStateInfo = await _cardStateServices.Single(c => c.CardCode == makeCardRecord.LostCardCode);
            if (cardStateInfo != null)
            {
                cardStateInfo.State = 1;
                cardStateInfo.UpdateUser = _commonServices.GetUserId();
                cardStateInfo.UpdateTime = DateTime.Now;
                await _cardStateServices.Update(cardStateInfo);
            }


            // Clearing DisableDate and LostCardDate reopens the earlier record. The remark is
            // appended to the existing text with a space.
            if (unlossMakeCardRecord != null)
            {
                Tracking(unlossMakeCardRecord);
                unlossMakeCardRecord.DisableDate = null;
                unlossMakeCardRecord.LostCardDate = null;
                unlossMakeCardRecord.Remark = unlossMakeCardRecord.Remark + " " + L.Text["此卡已取消挂失"];
                unlossMakeCardRecord.UpdateUser = _commonServices.GetUserId();
                unlossMakeCardRecord.UpdateTime = DateTime.Now;
                await Update(unlossMakeCardRecord);
            }


            if (unlossMakeCardRecord != null)
            {
                //客卡处理
                if (unlossMakeCardRecord.CardTypeCode == 1)
                {
                    // Only card type 1 reopens the room by name: the count goes up by one and the
                    // status becomes 1. If CurrCardCount is null, the sum stays null.
                    var roomInfo = await _roomInfoServices.Single(r => r.RoomName == unlossMakeCardRecord.RoomName);
                    if (roomInfo != null)
                    {
                        roomInfo.CurrCardCount = roomInfo.CurrCardCount + 1;
                        roomInfo.StatusCode = 1;
                        await _roomInfoServices.Update(roomInfo);
                    }
                }
            }

            tran.CommitTran();

            return makeResult;
        }
        catch (Exception ex)
        {
            await _sysLogServices.AuditException(nameof(MakeCardRecordServices), makeCardRecord, ex);
            return Fail<int>(ex.Message);
        }
    }


    #region 公共方法

    /// <summary>
    ///     更新自动号
    /// </summary>
    /// <returns></returns>
    private async Task UpdateAutoCode(MakeCardRecord makeCardRecord)
    {
        // Passes a selector naming only AutoCode, for use right after the insert.
        await Update(makeCardRecord, m => new { m.AutoCode });
    }

    /// <summary>
    ///     更新制卡退卡时间
    /// </summary>
    public async Task<bool> UpdateReturnCardDate(int? autoCode)
    {
        // Returns false for a null or zero code, a missing record, or a record that already has a
        // ReturnCardDate. A second call for the same record does nothing.
        if (autoCode == null || autoCode == 0)
            return false;
        var makeCardRecord = await Single(m => m.AutoCode == autoCode);
        if (makeCardRecord is null || makeCardRecord.ReturnCardDate is not null)
            return false;
        Tracking(makeCardRecord);
        makeCardRecord.ReturnCardDate = DateTime.Now;
        makeCardRecord.UpdateUser = _commonServices.GetUserId();
        makeCardRecord.UpdateTime = DateTime.Now;
        return await Update(makeCardRecord);
    }

    /// <summary>
    ///     获取开锁过程中的房间开锁用户
    /// </summary>
    /// <returns></returns>
    public async Task<ResultDto<List<OpenRecordDto>>> GetOpenLockUser(List<OpenRecordDto> openRecordDtos)
    {
        //删除开锁的补开卡记录,因为获取制卡记录的时候历史制卡记录都会获取到,把时间设为1900年,不与时间冲突不会影响获取开锁用户
        var noReturnOpenRecordDtos = openRecordDtos.Where(o => o.CardCode != "00000000").ToList();
        foreach (var openRecordDto in noReturnOpenRecordDtos)
        {
            // A record matches when the card was checked in at or before the open time and is
            // either not yet disabled or disabled at or after that time.
            var makeCardRecords = await Query(m =>
                m.CardCode == openRecordDto.CardCode &&
                m.CheckInDate <= openRecordDto.OpenTime && openRecordDto.OpenTime <= m.DisableDate
                || m.CardCode == openRecordDto.CardCode && m.CheckInDate <= openRecordDto.OpenTime && m.DisableDate == null);

            var userNames = new List<string>();
            userNames.Clear();
            foreach (var item in makeCardRecords)
            {
                var dbMakeCardRecord = item;
                // A missing DisableDate is taken as now, so an open record covers any open time up
                // to the present.
                dbMakeCardRecord.DisableDate ??= DateTime.Now;

                if (dbMakeCardRecord.CheckInDate <= openRecordDto.OpenTime && openRecordDto.OpenTime <= dbMakeCardRecord.DisableDate)
                {
                    // Empty names become "?", and repeats are kept once. For example, names A, A
                    // and empty give "A,?".
                    if (item.UserName.IsNullOrEmpty()) item.UserName = "?";
                    if (!userNames.Contains(item.UserName)) userNames.Add(item.UserName);
                }
            }

            // The joined names go into the entry's UserName. Entries with no match get an empty
            // string.
            openRecordDto.UserName = string.Join(",", userNames);
        }

        // The whole input list is returned, including the skipped entries.
        return Success(openRecordDtos);
    }


    /// <summary>
    /// Looks up the highest ReplaceNo among records of the requested card type, limited to the room
    /// when a room name is given.
    /// </summary>
    [Obsolete("Obsolete")]
    public async Task<ResultDto<byte>> GetReplaceNo(GetReplaceNoDto getReplaceNoDto)
    {
        MakeCardRecord? val;
        if (getReplaceNoDto.RoomName.IsNotNullOrEmpty())
            val = await QueryMax(m => m.ReplaceNo, m => m.RoomName == getReplaceNoDto.RoomName && m.CardTypeCode == (int)getReplaceNoDto.CardTypeCode);
        else
            val = await QueryMax(m => m.ReplaceNo, m => m.CardTypeCode == (int)getReplaceNoDto.CardTypeCode);

        byte res = 0;
        // When no record is found the base is 0, so the result is 1 if IsReplaceOld is set and 0
        // otherwise.
        if (val == null)
        {
            if (getReplaceNoDto.IsReplaceOld)
            {
                res += 1;
                return Success(res);
            }

            return Success(res);
        }

        // Example: a maximum of 5 gives 6 when IsReplaceOld is set and 5 when it is not. A record
        // with a null ReplaceNo counts as 0.
        res = val.ReplaceNo ?? 0;
        if (getReplaceNoDto.IsReplaceOld)
        {
            res += 1;
            return Success(res);
        }

        return Success(res);
    }

    #endregion
}
