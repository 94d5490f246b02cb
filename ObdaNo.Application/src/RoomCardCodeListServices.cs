/*
 * Manages room card records by building, layer, room, sub-room and card code, on top of a generic
 * base service that receives the same repository. SyncData returns records one page at a time,
 * sorted by Id. AddRoomCard removes an exact duplicate before inserting, so a repeated add
 * replaces the row. DeleteRoomCard removes one card from a sub-room and reports the user names on
 * the cards still there. GetRoomCard hands the DTO to the repository's own GetCardList query.
 */
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Dtos.RoomCardCodeList;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Infrastructure.Shared.Extensions.BaseType;
using Microsoft.AspNetCore.Mvc;
using System.ComponentModel.DataAnnotations;

namespace ObdaNo.Application
{
    /// <summary>
    /// 房间卡号记录服务类
    /// </summary>
    public class RoomCardCodeListServices : BaseServices<RoomCardCodeList>,
        IRoomCardCodeListServices
    {
        /// <summary>
        /// Kept as the specific repository type so GetRoomCard can call GetCardList directly.
        /// </summary>
        private IRoomCardCodeListRepository roomCardCodeListRepository;

        public RoomCardCodeListServices(IRoomCardCodeListRepository roomCardCodeListRepository) : base(roomCardCodeListRepository)
        {
            this.roomCardCodeListRepository = roomCardCodeListRepository;
        }

        /// <summary>
        /// 同步卡数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public async Task<ResultDto<PageModel<RoomCardCodeList>>> SyncData(int pageIndex,int pageSize = 500)
        {
            // Sorting by "Id" gives each page index a fixed place in the sequence, so callers can
            // page through all records with a page size defaulting to 500.
            var page = await QueryPage(null, pageIndex, pageSize, "Id");
            return Success(page);
        }
        /// <summary>
        /// 添加房卡号
        /// </summary>
        /// <param name="roomCardCodeList"></param>
        /// <returns></returns>
        public async Task<bool> AddRoomCard(RoomCardCodeList roomCardCodeList)
        {
            //判断新添加的数据是否重复
            var find = await Single(r => r.BuildingCode == roomCardCodeList.BuildingCode
                                                              && r.LayerCode == roomCardCodeList.LayerCode
                                                              && r.RoomCode == roomCardCodeList.RoomCode
                                                              && r.SubRoomCode == roomCardCodeList.SubRoomCode
                                                              && r.CardCode == roomCardCodeList.CardCode);
            // A match on all five codes is deleted first, so adding the same card twice leaves one
            // row, not two.
            if (find!=null)
            {
               await Delete(find);
            }

            // True only when Add reports a positive count; zero yields false.
            if (await Add(roomCardCodeList)>0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 删除卡
        /// </summary>
        /// <param name="roomCardCodeList"></param>
        /// <returns></returns>
        [NonAction]
        public async Task<ResultDto<string>> DeleteRoomCard(RoomCardCodeList roomCardCodeList)
        {
            // Loads every card of the sub-room, not just the target, so the cards that remain can
            // be reported afterwards.
            var list = await Query(r =>r.BuildingCode==roomCardCodeList.BuildingCode
                                       && r.LayerCode == roomCardCodeList.LayerCode
                                       && r.RoomCode == roomCardCodeList.RoomCode
                                       && r.SubRoomCode == roomCardCodeList.SubRoomCode);

            // Only the first card with a matching code is deleted; if none matches, nothing is
            // removed and all names are returned.
            var deleteObj = list.FirstOrDefault(r => r.CardCode == roomCardCodeList.CardCode);
            if (deleteObj !=null)
            {
                await Delete(deleteObj);
                // Dropped from the loaded list so the result covers only the cards left.
                list.Remove(deleteObj);
            }

            // Null user names become empty strings, so remaining users "A", null, "B" give "A,,B".
            var str = list.Select(r => r.UserName ?? "").Join(",");
            return Success(str);
        }

        /// <summary>
        /// 获取卡号状态
        /// </summary>
        /// <param name="getCardListDto"></param>
        /// <returns></returns>
        public async Task<ResultDto<List<CardState>>> GetRoomCard(GetRoomCardDto getCardListDto)
        {
            // Returns the repository's card states wrapped as a success result.
            var list = await roomCardCodeListRepository.GetCardList(getCardListDto);
            return Success(list);
        }
    }
}
