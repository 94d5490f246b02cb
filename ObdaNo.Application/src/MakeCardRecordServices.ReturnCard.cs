/*
 * Returns a card. The card's state row is updated, or created if missing, and the card-making
 * record that the state last points to is closed with dates and a remark. For card types 1 or 17
 * whose card state was 1, the room's card code is removed, the room's counters and status are
 * adjusted, and the bill room and bill are synced. The public ReturnCard wraps the internal
 * routine in its own transaction. The card-making, lost-card and checkout-without-card flows in
 * this class call the internal routine directly and supply the transaction themselves.
 */
using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts.Dtos.BillRooms;
using ObdaNo.Application.Contracts.Dtos.MakeCardRecord;
using ObdaNo.Domain.Model.Entities;
using Furion.Localization;
using Infrastructure.Shared.Helpers;
using Serilog;
using System;
using System.Threading.Tasks;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Application;

public partial class MakeCardRecordServices
{
    /// <summary>
    ///     退卡
    /// </summary>
    public async Task<ResultDto<int>> ReturnCard(ReturnCardDto returnCardDto)
    {
        // ReturnCard is the standalone entry; the other flows in this class call
        // ReturnCardInternal directly so that it joins their transaction instead of opening one.
        using var tran = UnitOfWorkManage.BeginTran();
        try
        {
            var result = await ReturnCardInternal(returnCardDto);
            // Only a successful result commits; a failed one is rolled back when tran is disposed.
            if (result.Succeeded) tran.CommitTran(true);
            return result;
        }
        catch (Exception ex)
        {
            Log.Error(ex.ToString());
            // Exceptions are logged with their full text, and the caller gets the message with -1
            // as the data value, matching the -1 used by the internal failure returns.
            return Fail<int>(ex.Message, -1);
        }
    }


    /// <summary>
    ///     退卡
    /// </summary>
    private async Task<ResultDto<int>> ReturnCardInternal(ReturnCardDto returnCardDto)
    {
        /*
              1.处理卡片状态
              2.处理制卡记录
              3.客卡处理标记客房可入住状态
         */


        //数据情况
        //空卡列表        
        //1.从来没有发卡过的卡           
        //2.做过其他操作,但没有用于发卡过的卡===>有记录但没有制客卡

        //已用卡列表
        //1.退过的卡 ===>有发卡记录,退卡的时候才会增加退卡记录
        //2.已经有入住单的=== >有发卡记录,并且发卡记录没有入住单
        //3.客卡才会触发发卡操作

        //1.处理卡片状态
        var oldCardInfo = await _cardStateServices.Single(c => c.CardCode == returnCardDto.CardCode);
        // A card never seen before gets a state row with State 0 and LastMakeCardAutoCode 0. The
        // requested CardState is not applied to it, so a new card always starts at state 0.
        if (oldCardInfo == null)
        {
            oldCardInfo = new CardState
            {
                CardCode = returnCardDto.CardCode,
                LastMakeCardAutoCode = 0,
                State = 0,
                CreateUser = _commonServices.GetUserId(),
                CreateTime = DateTime.Now
            };

            // The result of Add is treated as failed only when it is negative.
            if (await _cardStateServices.Add(oldCardInfo) < 0)
                return Fail<int>(L.Text["新增卡片信息失败"], -1);
        }
        else
        {
            // The edits go to cardInfo, so oldCardInfo keeps the State as it was loaded. The
            // checks below compare against that earlier state, not the requested one.
            var cardInfo = oldCardInfo.ShallowCopy();
            cardInfo.State = returnCardDto.CardState;
            cardInfo.UpdateUser = _commonServices.GetUserId();
            cardInfo.UpdateTime = DateTime.Now;
            if (!await _cardStateServices.Update(cardInfo))
                return Fail<int>(L.Text["更新卡片信息失败"], -1);
        }

        //2.处理制卡记录
        //查找最后一张制卡记录

        var dbMakeCardRecord = await Single(m => m.AutoCode == oldCardInfo.LastMakeCardAutoCode);

        //客卡制作器无卡退房就是管理卡,不具备制卡-退卡逻辑因为他自带一张客卡...
        if (dbMakeCardRecord == null)
        {
            // The ??= stops .Value from throwing. For a newly created card the lookup used
            // AutoCode 0, and this path returns Success(0).
            oldCardInfo.LastMakeCardAutoCode ??= 0;
            return Success(oldCardInfo.LastMakeCardAutoCode.Value);
        }

        // Tracking is called before the fields change so that the following Update writes them.
        Tracking(dbMakeCardRecord);
        // An existing DisableDate is kept; only a record that has no disable time yet gets the
        // current time.
        dbMakeCardRecord.DisableDate ??= DateTime.Now;
        // Branches are chosen from the earlier state and the requested one. State 1 or 3 going to
        // 0 stamps ReturnCardDate. A request for 4 stamps LostOrderDate. A request for 2 stamps
        // LostCardDate. Any other combination, for example 0 to 0, only sets DisableDate and the
        // update fields.
        if (oldCardInfo.State is 1 or 3 && returnCardDto.CardState == 0)
        {
            dbMakeCardRecord.ReturnCardDate = DateTime.Now;
            dbMakeCardRecord.Remark = L.Text["此卡已回收"];
        }
        else if (returnCardDto.CardState == 4)
        {
            dbMakeCardRecord.LostOrderDate = DateTime.Now;
            dbMakeCardRecord.Remark = L.Text["此卡已作无卡退房处理"];
        }
        else if (returnCardDto.CardState == 2)
        {
            dbMakeCardRecord.LostCardDate = DateTime.Now;
            dbMakeCardRecord.Remark = L.Text["此卡已被挂失"];
        }

        dbMakeCardRecord.UpdateUser = _commonServices.GetUserId();
        dbMakeCardRecord.UpdateTime = DateTime.Now;

        if (!await Update(dbMakeCardRecord))
            return Fail<int>(L.Text["更新制卡纪录失败"], -1);


        //3.客卡处理标记客房可入住状态

        //仅客卡操作(正常退卡,或者无卡退房)会改变房间状态
        if (dbMakeCardRecord.CardTypeCode is 1 or 17)
        {
            // Room and bill changes run only when the card's earlier state was 1. A card that was
            // already at state 0, 2 or 3 leaves the room untouched.
            if (oldCardInfo.State == 1)
            {
                //处理房间卡号清空
                var usersList = await _roomCardCodeListServices.DeleteRoomCard(new RoomCardCodeList
                    { BuildingCode = dbMakeCardRecord.BuildingCode, LayerCode = dbMakeCardRecord.LayerList, RoomCode = dbMakeCardRecord.RoomCode, SubRoomCode = dbMakeCardRecord.SubRoomCode, CardCode = dbMakeCardRecord.CardCode });

                // A failed room-card delete stops the method before any room or bill change is
                // made.
                if (!usersList.Succeeded)
                {
                    return Fail<int>(L.Text["删除房间的制卡记录失败"], -1);
                }

                //同步房间状态
                //此处兼顾计时房间,为了第二天阻止不正当操作判断使用,因为是一个字段所以直接更新
                var roomInfo = await _roomInfoServices.Single(r => r.BuildingCode == dbMakeCardRecord.BuildingCode && r.LayerCode == dbMakeCardRecord.LayerList && r.RoomCode == dbMakeCardRecord.RoomCode && r.SubRoomCode == dbMakeCardRecord.SubRoomCode || r.RoomName == dbMakeCardRecord.RoomName);
                if (roomInfo != null)
                {
                    // The bill number is copied from the room before the room's BillNo may be
                    // cleared below, so that the bill-room and bill updates at the end still get
                    // it.
                    dbMakeCardRecord.BillNo ??= roomInfo.BillNo;

                    _roomInfoServices.Tracking(roomInfo);
                    if (dbMakeCardRecord.IsPlanOrder == true)
                    {
                        // Plan-order cards count down PlanMakeCardCount, and null is treated as 0.
                        // Starting from null: 0, then -1, clamped to 0, so the plan check-in and
                        // check-out dates are cleared.
                        roomInfo.PlanMakeCardCount ??= 0;
                        roomInfo.PlanMakeCardCount = roomInfo.PlanMakeCardCount - 1;
                        if (roomInfo.PlanMakeCardCount < 0) roomInfo.PlanMakeCardCount = 0;
                        if (roomInfo.PlanMakeCardCount == 0)
                        {
                            roomInfo.PlanCheckInDate = null;
                            roomInfo.PlanCheckOutDate = null;
                        }
                    }
                    else
                    {
                        // Example: CurrCardCount 1 drops to 0, so the room is emptied. Its status
                        // becomes 0 when System_DelayTimeToEmpty is 0 and 3 otherwise, the stay
                        // fields are cleared, and LastCheckOutDate and StartCleanDate get the same
                        // timestamp.
                        roomInfo.CurrCardCount ??= 0;
                        roomInfo.CurrCardCount = roomInfo.CurrCardCount - 1;
                        if (roomInfo.CurrCardCount < 0) roomInfo.CurrCardCount = 0;
                        if (roomInfo.CurrCardCount == 0)
                        {
                            roomInfo.StatusCode = _systemConfig.System_DelayTimeToEmpty == 0 ? (byte)0 : (byte)3;
                            roomInfo.CheckInDate = null;
                            roomInfo.CheckOutDate = null;


                            roomInfo.LastCheckOutDate = DateTime.Now;
                            roomInfo.StartCleanDate = roomInfo.LastCheckOutDate;

                            roomInfo.UsersList = null;
                            roomInfo.CheckInTypeCode = null;
                            roomInfo.CalcPriceType = null;
                            roomInfo.BillNo = null;
                        }
                    }

                    //更新客户列表
                    roomInfo.UsersList = usersList.Data;

                    roomInfo.UpdateUser = _commonServices.GetUserId();
                    roomInfo.UpdateTime = DateTime.Now;
                    if (!await _roomInfoServices.Update(roomInfo))
                        return Fail<int>(L.Text["更新房间状态信息失败"], -1);
                }

                //同步入住单房间
                await _billRoomsServices.UpdateBillRoom(new UpdateBillRoomDto
                {
                    BillNo = dbMakeCardRecord.BillNo ?? "",
                    BuildingCode = dbMakeCardRecord.BuildingCode,
                    LayerCode = dbMakeCardRecord.LayerList,
                    RoomCode = dbMakeCardRecord.RoomCode,
                    SubRoomCode = dbMakeCardRecord.SubRoomCode,
                    IsCardOperate = returnCardDto.IsCardOperate
                });

                //更新帐单信息
                await _billInfoServices.UpdateStatus(dbMakeCardRecord.BillNo ?? "");
            }
        }

        // The audit entry is written only when the method reaches the end. Every failure return
        // above skips it.
        await _sysLogServices.AuditOther(nameof(MakeCardRecordServices), JsonHelper.ToJson(returnCardDto), "ReturnCard", nameof(ReturnCardInternal));


        // The result is the AutoCode of the record that was closed. The lost-card flow passes this
        // result back to its caller when it fails.
        return Success(dbMakeCardRecord.AutoCode);
    }
}
