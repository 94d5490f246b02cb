/*
 * Keeps a replacement number per key card type, and for card type 19 per room. Both lookup methods
 * find the record the same way. Card type 19 with a room name is matched on card type plus the
 * room's id from IRoomInfoServices, and every other request on card type alone. GetReplaceNo
 * creates a missing record at 0 and can report the next number, while UpdateReplaceNo writes a
 * given number and creates the record if needed. New and changed records are stamped with the
 * current user from ICommonServices.
 */
using Application;
using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts;
using ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;
using Furion.Localization;
using Infrastructure.Shared.Extensions;

namespace ObdaNo.Application
{
    public class KeyCardReplaceNoServices : BaseServices<KeyCardReplaceNo>, IKeyCardReplaceNoServices
    {
        /// <summary>
        /// Turns a room name into the RoomInfo whose Id keys per-room records.
        /// </summary>
        private readonly IRoomInfoServices _roomInfoServices;
        private readonly ICommonServices _commonServices;

        public KeyCardReplaceNoServices(IKeyCardReplaceNoRepository keyCardReplaceNoRepository, IRoomInfoServices roomInfoServices, ICommonServices commonServices) : base(keyCardReplaceNoRepository)
        {
            _roomInfoServices = roomInfoServices;
            _commonServices = commonServices;
        }

        /// <summary>
        /// 同步数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public async Task<ResultDto<global::Domain.Model.PageModel<KeyCardReplaceNo>>> SyncData(int pageIndex, int pageSize = 500)
        {
            var result = await QueryPage(null, pageIndex, pageSize);
            return Success(result);
        }

        /// <summary>
        /// 根据卡类型编号获取替代号
        /// </summary>
        /// <param name="getReplaceNoDto"></param>
        /// <returns></returns>
        public async Task<ResultDto<byte>> GetReplaceNo(GetReplaceNoDto getReplaceNoDto)
        {
            // Stays null unless the per-room branch runs, so records created for other requests
            // get no RoomInfoId.
            RoomInfo roomInfo = null;
            KeyCardReplaceNo keyCardReplaceNo;
            // Code 19 with a room name matches on code and room id. Code 19 with no room name, or
            // any other code, goes to the else branch and matches on card type alone.
            if (getReplaceNoDto.CardTypeCode == 19 && getReplaceNoDto.RoomName.IsNotNullOrEmpty())
            {
                roomInfo = await _roomInfoServices.Single(r => r.RoomName == getReplaceNoDto.RoomName);
                // An unknown room name looks up, and a record created below stores, a null
                // RoomInfoId.
                int? roomInfoId = roomInfo?.Id;
                keyCardReplaceNo = await Single(m => m.CardTypeCode == getReplaceNoDto.CardTypeCode && m.RoomInfoId == roomInfoId);
            }
            else
            {
                keyCardReplaceNo = await Single(m => m.CardTypeCode == getReplaceNoDto.CardTypeCode);
            }
            // A missing record is added with 0 before the optional increment below, so a first
            // call with IsReplaceOld returns 1.
            if (keyCardReplaceNo == null)
            {
                keyCardReplaceNo = new KeyCardReplaceNo
                {
                    CardTypeCode = getReplaceNoDto.CardTypeCode,
                    RoomInfoId = roomInfo?.Id,
                    ReplaceNo = 0,
                    CreateTime = DateTime.Now,
                    CreateUser = _commonServices.GetUserId()
                };
                await Add(keyCardReplaceNo);
            }

            // This method calls no Update after the increment, and a stored 3 with IsReplaceOld
            // returns 4. ReplaceNo is a byte, so in an unchecked context 255 becomes 0.
            if (getReplaceNoDto.IsReplaceOld)
                keyCardReplaceNo.ReplaceNo++;

            return Success(keyCardReplaceNo.ReplaceNo);
        }

        /// <summary>
        /// 修改替代号
        /// </summary>
        /// <param name="updateReplaceNoDto"></param>
        /// <returns></returns>
        public async Task<ResultDto<byte>> UpdateReplaceNo(UpdateReplaceNoDto updateReplaceNoDto)
        {
            // Same record lookup as GetReplaceNo.
            RoomInfo roomInfo = null;
            KeyCardReplaceNo keyCardReplaceNo;
            if (updateReplaceNoDto.CardTypeCode == 19 && updateReplaceNoDto.RoomName.IsNotNullOrEmpty())
            {
                roomInfo = await _roomInfoServices.Single(r => r.RoomName == updateReplaceNoDto.RoomName);
                int? roomInfoId = roomInfo?.Id;
                keyCardReplaceNo = await Single(m => m.CardTypeCode == updateReplaceNoDto.CardTypeCode && m.RoomInfoId == roomInfoId);
            }
            else
            {
                keyCardReplaceNo = await Single(m => m.CardTypeCode == updateReplaceNoDto.CardTypeCode);
            }
            if (keyCardReplaceNo != null)
            {
                // An unchanged number returns success without writing, leaving UpdateUser and
                // UpdateTime as they were.
                if (keyCardReplaceNo.ReplaceNo == updateReplaceNoDto.ReplaceNo)
                {
                    return Success(updateReplaceNoDto.ReplaceNo);
                }

                keyCardReplaceNo.ReplaceNo = updateReplaceNoDto.ReplaceNo;
                keyCardReplaceNo.UpdateUser = _commonServices.GetUserId();
                keyCardReplaceNo.UpdateTime = DateTime.Now;
                // A false result from Update falls through to the failure return.
                if (await Update(keyCardReplaceNo))
                {
                    return Success(updateReplaceNoDto.ReplaceNo);
                }
            }
            else
            {
                keyCardReplaceNo = new KeyCardReplaceNo
                {
                    CardTypeCode = updateReplaceNoDto.CardTypeCode,
                    RoomInfoId = roomInfo?.Id,
                    ReplaceNo = updateReplaceNoDto.ReplaceNo,
                    CreateTime = DateTime.Now,
                    CreateUser = _commonServices.GetUserId()
                };
                // Add's result must be above zero to count as success; otherwise the failure
                // return is reached.
                var f = await Add(keyCardReplaceNo);
                if (f > 0)
                {
                    return Success(updateReplaceNoDto.ReplaceNo);
                }
            }
            // Reached when Update returns false or Add returns zero or less. The requested number
            // is returned along with the localized error message.
            return Fail(L.Text["更新替代号异常"], updateReplaceNoDto.ReplaceNo);
        }
    }
}
