namespace ObdaNo.Application.Contracts.Dtos.BillRooms
{
    /// <summary>
    /// 更新预订明细房间Dto
    /// </summary>
    public class UpdateBillRoomDto
    {
        /// <summary>
        /// 订单编号
        /// </summary>
        public  string BillNo { get; set; }

        /// <summary>
        /// 楼栋代号
        /// </summary>
        public string BuildingCode { get; set; }

        /// <summary>
        /// 楼层号
        /// </summary>
        public string LayerCode { get; set; }

        /// <summary>
        /// 房间号
        /// </summary>
        public string RoomCode { get; set; }

        /// <summary>
        /// 复式房间号
        /// </summary>
        public string SubRoomCode { get; set; }

        /// <summary>
        /// 开卡标识
        /// </summary>
        public bool IsCardOperate { get; set; }

        /// <summary>
        /// 预排单标识
        /// </summary>
        public bool? IsPlanOrder { get; set; }
    }
}
