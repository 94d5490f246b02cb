using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Application.Contracts.Dtos.BillRooms;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// CheckBillRoom, CheckBillRooms, UpdateBillRoom and AutoSwichCheckIn have no route constants.
    /// </summary>
    public interface IBillRoomsServices : IBaseServices<BillRooms>
    {
        /// <summary>
        /// 同步数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<ResultDto<PageModel<BillRooms>>> SyncData(int pageIndex, int pageSize);

        /// <summary>
        /// 获取订单预订房间
        /// </summary>
        /// <param name="billNo">订单号</param>
        Task<ResultDto<List<BillRoomDto>>> GetBillRooms(string billNo);

        /// <summary>
        /// 获取预订房间
        /// </summary>
        /// <param name="billNo">订单号</param>
        /// <param name="roomName">房间名称</param>
        Task<ResultDto<BillRoomDto?>> GetBillRoom(string billNo, string roomName);

        /// <summary>
        /// 更新预订房间
        /// </summary>
        /// <param name="updateBillRoomDto">房间信息</param>
        Task<ResultDto<int>> UpdateBillRoom(UpdateBillRoomDto updateBillRoomDto);


        /// <summary>
        /// 核对预订房间
        /// </summary>
        /// <param name="billNo">订单号</param>
        /// <param name="roomName">房间名称</param>
        /// <returns></returns>
        [Obsolete("Obsolete")]
        Task<ResultDto> CheckBillRoom(string billNo, string roomName);


        /// <summary>
        /// 核对预订房间
        /// </summary>
        /// <param name="billRoom">订单房间信息</param>
        [Obsolete("Obsolete")]
        Task<ResultDto<bool>> CheckBillRooms(BillRoomDto billRoom);

        /// <summary>
        /// 获取客人最后入住房间信息
        /// </summary>
        /// <param name="billRoom">客人入住房间信息</param>
        Task<ResultDto<BillRooms?>> GetLastBillRooms(BillRoomDto billRoom);

        /// <summary>
        /// 确认入住（换房）
        /// </summary>
        /// <param name="billRooms">订单房间列表</param>
        Task<ResultDto<string?>> ConfirmCheckIn(List<BillRoomDto> billRooms);

        /// <summary>
        /// 自动换入住房间
        /// </summary>
        /// <returns></returns>
        Task AutoSwichCheckIn();

        #region Url路径
        /// <summary>
        /// The routes follow /Api/BillRooms/{MethodName} and must stay the same as the server
        /// routes.
        /// </summary>
        public const string SyncDataUrl = "/Api/BillRooms/SyncData";

        public const string GetBillRoomsUrl = "/Api/BillRooms/GetBillRooms";

        public const string GetBillRoomUrl = "/Api/BillRooms/GetBillRoom";

        public const string GetLastBillRoomsUrl = "/Api/BillRooms/GetLastBillRooms";

        /// <summary>
        /// The matching method takes a list of rooms, so one request confirms several check-ins or
        /// room changes.
        /// </summary>
        public const string ConfirmCheckInUrl = "/Api/BillRooms/ConfirmCheckIn";

        #endregion

    }
}
