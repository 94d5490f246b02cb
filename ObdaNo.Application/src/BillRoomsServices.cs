/*
 * Exposes bill-room records (the rooms attached to a bill) through a dynamic API controller:
 * paging, lookups by bill and room, availability checks, card-return and check-out bookkeeping,
 * and turning reserved rooms into checked-in ones. UpdateBillRoom recalculates a room's status
 * from its issued and returned counts and flags the linked issue-card task. ConfirmCheckIn updates
 * the bill room, its bill, the RoomInfo row and any reserved make-card records inside one
 * transaction. AutoSwichCheckIn is the scheduled entry point that picks reserved rooms whose start
 * time plus a configured delay has passed and hands them to ConfirmCheckIn. Status 3 marks a
 * reserved room, 0 a confirmed check-in, 1 a room with guests still holding access, and 2 a room
 * fully checked out.
 */
using Application;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.IRepository.UnitOfWorks;
using Domain.Model;
using ObdaNo.Application.Contracts;
using ObdaNo.Application.Contracts.Dtos.BillRooms;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using Furion.DynamicApiController;
using Furion.Localization;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Application
{
    public class BillRoomsServices : BaseServices<BillRooms>, IBillRoomsServices, IDynamicApiController
    {
        private IBillRoomsRepository billRoomsRepository;
        private IMakeCardRecordRepository makeCardRecordRepository;
        private IBillInfoServices billInfoServices;
        private INeedForIssueCardServices needForIssueCardServices;
        private IRoomInfoServices roomInfoServices;
        private ICommonServices commonServices;
        private SystemConfig systemConfig;

        /// <summary>
        /// The bill-room repository also goes to the base class, so the inherited Single, Query,
        /// Update, QueryPage and QuerySql calls below all act on BillRooms.
        /// </summary>
        public BillRoomsServices(IBillRoomsRepository billRoomsRepository, IMakeCardRecordRepository makeCardRecordRepository,
            IBillInfoServices billInfoServices, INeedForIssueCardServices needForIssueCardServices, IRoomInfoServices roomInfoServices,
            ICommonServices commonServices, SystemConfig systemConfig) : base(billRoomsRepository)
        {
            this.billRoomsRepository = billRoomsRepository;
            this.makeCardRecordRepository = makeCardRecordRepository;
            this.billInfoServices = billInfoServices;
            this.needForIssueCardServices = needForIssueCardServices;
            this.roomInfoServices = roomInfoServices;
            this.commonServices = commonServices;
            this.systemConfig = systemConfig;
        }
        
        public async Task<ResultDto<PageModel<BillRooms>>> SyncData(int pageIndex, int pageSize = 500)
        {
            // A null filter pages through the whole table, ordered by Id so that successive pages
            // line up.
            var page = await QueryPage(null, pageIndex, pageSize, "Id");
            return Success(page);
        }
        
        public async Task<ResultDto<List<BillRoomDto>>> GetBillRooms(string billNo)
        {
            var billRooms = await billRoomsRepository.GetBillRooms(billNo);
            return Success(billRooms);
        }
        
        public async Task<ResultDto<BillRoomDto>> GetBillRoom(string billNo, string roomName)
        {
            // Loads every room of the bill and filters in memory; if no room name matches, the
            // success result carries null data.
            var billRooms = await billRoomsRepository.GetBillRooms(billNo);
            var billRoom = billRooms.FirstOrDefault((b) =>
            {
                return b.RoomName == roomName;
            });
            return Success(billRoom);
        }
        
        public async Task<ResultDto<int>> UpdateBillRoom(UpdateBillRoomDto updateBillRoomDto)
        {
            // The room is matched on bill number plus all four location codes. A miss is reported
            // as success with 0 remaining, the same value as a fully returned room.
            var billRoom = await Single((b) => b.BillNo == updateBillRoomDto.BillNo && b.BuildingCode == updateBillRoomDto.BuildingCode && b.LayerCode == updateBillRoomDto.LayerCode && b.RoomCode == updateBillRoomDto.RoomCode && b.SubRoomCode == updateBillRoomDto.SubRoomCode);
            if (billRoom == null)
            {
                return Success(0);
            }

            // Registers the entity with the base class's tracking before any field changes, so the
            // following edits go out through the Update call further down.
            Tracking(billRoom);
            // All four counters are nullable. Setting nulls to 0 keeps the int? arithmetic below
            // from yielding null, which also keeps leftMemCount.Value from throwing.
            if (!billRoom.MakeCardCount.HasValue)
            {
                billRoom.MakeCardCount = 0;
            }

            if (!billRoom.ReturnCardCount.HasValue)
            {
                billRoom.ReturnCardCount = 0;
            }

            if (!billRoom.CheckInWithOutCard.HasValue)
            {
                billRoom.CheckInWithOutCard = 0;
            }

            if (!billRoom.CheckOutWithOutCard.HasValue)
            {
                billRoom.CheckOutWithOutCard = 0;
            }

            if (updateBillRoomDto.IsCardOperate)
            {
                // A returned card increases ReturnCardCount, capped at MakeCardCount, so repeated
                // returns never push returns above the cards made.
                billRoom.ReturnCardCount = billRoom.ReturnCardCount + 1;
                if (billRoom.ReturnCardCount > billRoom.MakeCardCount)
                {
                    billRoom.ReturnCardCount = billRoom.MakeCardCount;
                }
            }
            else
            {
                // Without a card, the check-out goes in a separate counter and the remark records
                // the current user id after the localized label.
                billRoom.CheckOutWithOutCard = billRoom.CheckOutWithOutCard + 1;
                billRoom.Remark = ((string)L.Text["无卡退房"]) + ":" + commonServices.GetUserId();
            }

            // Worked example: MakeCardCount 2, CheckInWithOutCard 1, ReturnCardCount 1 and
            // CheckOutWithOutCard 0, followed by a card return. Returns become 2, issued is 3,
            // returned is 2 and left is 1, so Status stays 1. A further no-card check-out brings
            // left to 0, setting Status 2 and stamping RealOutDate.
            int? issuedCount = billRoom.MakeCardCount + billRoom.CheckInWithOutCard;
            int? returnedCount = billRoom.ReturnCardCount + billRoom.CheckOutWithOutCard;
            int? leftMemCount = issuedCount - returnedCount;
            if (leftMemCount <= 0)
            {
                billRoom.Status = 2;
                billRoom.RealOutDate = DateTime.Now;
            }
            else
            {
                billRoom.Status = 1;
            }

            // This is set before the save so it goes into the same update as the status change.
            if ((billRoom.OpenPwd.IsNotNullOrEmpty() && billRoom.PhoneNumber.IsNotNullOrEmpty()))
            {
                billRoom.NewPhoneNumber = "-";
            }

            billRoom.UpdateUser = commonServices.GetUserId();
            billRoom.UpdateTime = DateTime.Now;
            // If the save fails, the method stops here and the linked issue-card record is left
            // untouched.
            if (!await Update(billRoom))
            {
                string message = (string)L.Text["更新入住单房间信息失败"];
                return Fail(message, 0);
            }

            // Only rooms linked to a PMS line are affected. The matching NeedForIssueCard row is
            // reset to not uploaded with MissionStatus 6. That update's result is not checked, so
            // the caller still gets the remaining count.
            if (billRoom.PMSLineId > 0)
            {
                var needForIssueCard = await needForIssueCardServices.Single((n) => n.SeqNo == billRoom.PMSLineId);
                if (needForIssueCard != null)
                {
                    needForIssueCardServices.Tracking(needForIssueCard);
                    needForIssueCard.Uploaded = false;
                    needForIssueCard.MissionStatus = 6;
                    needForIssueCard.UpdateUser = commonServices.GetUserId();
                    needForIssueCard.UpdateTime = DateTime.Now;
                    await needForIssueCardServices.Update(needForIssueCard);
                }
            }

            // The value is positive while guests still hold cards or access, and zero or negative
            // once everything has been returned.
            int leftCount = leftMemCount.Value;
            return Success(leftCount);
        }
        
        /// <summary>
        ///     强制退房
        /// </summary>
        [Obsolete("Obsolete")]
        public async Task<ResultDto> CheckBillRoom(string billNo, string roomName)
        {
            // Stays 0 when the room is unknown, which makes the update below set ReturnCardCount
            // equal to MakeCardCount.
            int leftCardCount = 0;
            var roomInfo = await roomInfoServices.Single((r) => r.RoomName == roomName);
            if (roomInfo != null)
            {
                leftCardCount = roomInfo.CurrCardCount.GetValueOrDefault();
            }

            // Only acts when the bill room is open (status 0 or 1), its room has a StatusCode
            // other than 1, and cards remain outstanding.
            string sql = "select billNo,RoomName,InDate,PlanOutdate, MakeCardCount,ReturnCardCount,Status\r\n" + "from BillRooms\r\n" + "where 1=1\r\n" + "           and BillNo=@billNo\r\n" + "           and RoomName=@roomName\r\n" + "           and status in (0,1)\r\n" + "           and RoomName in (select RoomName from RoomInfo where StatusCode<>1)\r\n" + "           and MakeCardCount-ReturnCardCount>0\r\n" + "order by RoomName,PlanOutdate";
            var rows = await QuerySql(sql, new SugarParameter[] { new SugarParameter("@billNo", billNo), new SugarParameter("@roomName", roomName) });
            if (rows.Count > 0)
            {
                // Worked example: MakeCardCount 3 and a room CurrCardCount of 1 give
                // ReturnCardCount 2. The UPDATE filters only on bill and room, relying on the
                // SELECT above as its guard.
                sql = "Update BillRooms set RealOutDate=now(),status=2, ReturnCardCount=MakeCardCount-" + leftCardCount + "\r\n" + "where BillNo=@billNo and RoomName=@roomName";
                await Db.Ado.ExecuteCommandAsync(sql, new SugarParameter[] { new SugarParameter("@billNo", billNo), new SugarParameter("@roomName", roomName) });
            }

            string data = string.Empty;
            return Success(data);
        }
        
        [Obsolete("Obsolete")]
        public async Task<ResultDto<bool>> CheckBillRooms(BillRoomDto billRoom)
        {
            // Returns the first failed rule as a localized message with false. Only success
            // returns true.
            if (billRoom.IsNull())
            {
                return Fail(L.Text["订单房间明细不存在"], false);
            }

            var currRoomInfo = await roomInfoServices.Single((r) => r.RoomName == billRoom.RoomName);
            if (currRoomInfo == null)
            {
                return Fail(L.Text["房间{0}不存在", billRoom.RoomName], false);
            }

            // For a reservation, the room must have no pending reservation, and the new check-in
            // must not come before the current guest's planned check-out. For example, a check-out
            // of the 5th rejects a check-in on the 4th.
            if (billRoom.IsPlanOrder)
            {
                if (currRoomInfo.PlanCheckInDate != null)
                {
                    return Fail(L.Text["房间{0}已预订", billRoom.RoomName], false);
                }

                if (currRoomInfo.CheckOutDate != null)
                {
                    if (billRoom.InDate < currRoomInfo.CheckOutDate)
                    {
                        return Fail(L.Text["房间{0}预订入住时间要大于在住客人的预离时间", billRoom.RoomName], false);
                    }
                }
            }
            else
            {
                // For an immediate check-in, the room must have StatusCode 0. If a reservation is
                // pending, the planned check-out must not come after that reservation's check-in
                // date.
                if (currRoomInfo.StatusCode != 0)
                {
                    return Fail(L.Text["房间{0}不存在或不可用", billRoom.RoomName], false);
                }

                if (currRoomInfo.PlanCheckInDate != null)
                {
                    if (billRoom.PlanOutDate > currRoomInfo.PlanCheckInDate)
                    {
                        return Fail(L.Text["房间{0}预离时间要小于预订客人的入住时间", billRoom.RoomName], false);
                    }
                }
            }

            return Success(true);
        }
        
        /// <summary>
        ///     获取入住订单
        /// </summary>
        public async Task<ResultDto<BillRooms>> GetLastBillRooms(BillRoomDto billRoom)
        {
            // Reservations are looked up among status 3 rows and live stays among all other
            // statuses. In both cases the row with the highest BillNo for the room is taken.
            if (billRoom.IsPlanOrder)
            {
                var planBillRoom = await Db.Queryable<BillRooms>().Where((b) => (b.RoomName == billRoom.RoomName) && (b.Status == 3)).OrderBy((b) => b.BillNo, OrderByType.Desc).FirstAsync();
                return Success(planBillRoom);
            }
            else
            {
                var billroom = await Db.Queryable<BillRooms>().Where((b) => (b.RoomName == billRoom.RoomName) && (b.Status != 3)).OrderBy((b) => b.BillNo, OrderByType.Desc).FirstAsync();
                return Success(billroom);
            }
        }
        
        /// <summary>
        ///     确认中央订单入住
        /// </summary>
        public async Task<ResultDto<string>> ConfirmCheckIn(List<BillRoomDto> billRooms)
        {
            try
            {
                // One transaction covers every room in the list. Any room that fails a check is
                // noted in errorMsg and skipped, and the loop goes on to the next room.
                using (ITran tran = UnitOfWorkManage.BeginTran(true))
                {
                    StringBuilder errorMsg = new StringBuilder();
                    foreach (var billRoom in billRooms)
                    {
                        // The physical room must exist and have StatusCode 0, and the bill room
                        // must still be reserved (status 3). Otherwise nothing is changed for that
                        // room.
                        var dbRoomInfo = await roomInfoServices.Single((r) => r.RoomName == billRoom.RoomName);
                        if (dbRoomInfo == null || dbRoomInfo.StatusCode != 0)
                        {
                            errorMsg.Append(((string)L.Text["房间{0}当前状态不可入住", billRoom.RoomName]) + Environment.NewLine);
                            continue;
                        }

                        var dbBillRoom = await Single((b) => (b.BillNo == billRoom.BillNo) && (b.RoomName == billRoom.RoomName));
                        if (dbBillRoom == null || dbBillRoom.Status != 3)
                        {
                            errorMsg.Append(((string)L.Text["订单房间{0}当前不是预定状态", billRoom.RoomName]) + Environment.NewLine);
                            continue;
                        }

                        dbBillRoom.Status = 0;
                        dbBillRoom.UpdateTime = DateTime.Now;
                        dbBillRoom.UpdateUser = commonServices.GetUserId();
                        var updated = await Update(dbBillRoom);
                        if (!updated)
                        {
                            errorMsg.Append(((string)L.Text["更新订单房间{0}状态失败", billRoom.RoomName]) + Environment.NewLine);
                            continue;
                        }

                        // The bill's own status is refreshed once this room moves to 0. Only after
                        // that is the RoomInfo row switched to occupied.
                        await billInfoServices.UpdateStatus(dbBillRoom.BillNo);
                        dbRoomInfo.StatusCode = 1;
                        // The reserved dates become the actual stay dates. The reserved card count
                        // is added to any cards already counted, so 1 current plus 2 reserved
                        // gives 3. The reservation fields are then cleared.
                        dbRoomInfo.CheckInDate = dbRoomInfo.PlanCheckInDate;
                        dbRoomInfo.CheckOutDate = dbRoomInfo.PlanCheckOutDate;
                        if (!dbRoomInfo.CurrCardCount.HasValue)
                        {
                            dbRoomInfo.CurrCardCount = 0;
                        }

                        dbRoomInfo.CurrCardCount = dbRoomInfo.CurrCardCount + dbRoomInfo.PlanMakeCardCount.GetValueOrDefault();
                        dbRoomInfo.BillNo = dbBillRoom.BillNo;
                        dbRoomInfo.PlanCheckInDate = null;
                        dbRoomInfo.PlanCheckOutDate = null;
                        dbRoomInfo.PlanMakeCardCount = 0;
                        dbRoomInfo.UpdateTime = DateTime.Now;
                        dbRoomInfo.UpdateUser = commonServices.GetUserId();
                        if (!await roomInfoServices.Update(dbRoomInfo))
                        {
                            errorMsg.Append(((string)L.Text["更新房间{0}状态失败", billRoom.RoomName]) + Environment.NewLine);
                            continue;
                        }

                        // Make-card records of type 1 made for this reservation are switched to
                        // normal records. A failed update only adds a message and does not skip
                        // the remaining records.
                        var makeCardRecords = await makeCardRecordRepository.Query((m) => (m.BillNo == billRoom.BillNo) && (m.RoomName == billRoom.RoomName) && (m.CardTypeCode == 1) && (m.IsPlanOrder == true));
                        foreach (var makeCardRecord in makeCardRecords)
                        {
                            makeCardRecord.IsPlanOrder = false;
                            makeCardRecord.UpdateTime = DateTime.Now;
                            makeCardRecord.UpdateUser = commonServices.GetUserId();
                            if (!await makeCardRecordRepository.Update(makeCardRecord))
                            {
                                errorMsg.Append(((string)L.Text["更新制卡记录状态失败"]) + Environment.NewLine);
                            }
                        }
                    }

                    // The commit runs even when some rooms failed, so rooms that passed every step
                    // stay saved, and the failures come back as one newline-separated message in a
                    // Fail result.
                    tran.CommitTran(true);
                    var errors = errorMsg.ToString();
                    if (errors.IsNotNullOrEmpty())
                    {
                        string new2 = errors;
                        string new3 = string.Empty;
                        return Fail(new2, new3);
                    }
                    else
                    {
                        string new2 = string.Empty;
                        string new3 = L.Text["操作成功"].ToString();
                        return Success(new2, new3);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged in full, and the caller gets only its message in a Fail
                // result, without a commit.
                Serilog.Log.Error(ex.ToString());
                string new2 = ex.Message;
                string new3 = string.Empty;
                return Fail(new2, new3);
            }
        }
        
        public async Task AutoSwichCheckIn()
        {
            // Does nothing unless automatic switching is turned on in SystemConfig.
            if (!systemConfig.System_AutoSwichCheckIn.GetValueOrDefault())
            {
                return;
            }

            // The candidates are reserved rooms whose planned departure is still in the future.
            var planBillRooms = await Query((b) => (b.Status == 3) && (b.PlanOutDate > DateTime.Now));
            if (planBillRooms.Count == 0)
            {
                return;
            }

            List<BillRoomDto> billRooms = new List<BillRoomDto>();
            foreach (var b in planBillRooms)
            {
                // A room qualifies once the current time reaches InDate plus the configured
                // minutes. With an InDate of 14:00 and a setting of 30, it qualifies from 14:30.
                // Rooms with no InDate are skipped, and so is every room when no delay is
                // configured.
                if (b.InDate.HasValue)
                {
                    if (systemConfig.System_AutoSwichCheckInTime.HasValue)
                    {
                        if (DateTime.Now >= b.InDate.Value.AddMinutes(systemConfig.System_AutoSwichCheckInTime.Value))
                        {
                            billRooms.Add(new BillRoomDto()
                            {
                                BillNo = b.BillNo, RoomName = b.RoomName
                            });
                        }
                    }
                }
            }

            if (billRooms.Count > 0)
            {
                // The DTOs carry only bill number and room name, which is all ConfirmCheckIn
                // reads. Its result is not inspected here.
                await ConfirmCheckIn(billRooms);
            }
        }
    }
}
