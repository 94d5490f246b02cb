namespace ObdaNo.Application.Contracts.Dtos.RoomCardCodeList
{
    /// <summary>
    /// Every key part is nullable, so callers can leave any part unset.
    /// </summary>
    public class DeleteRoomCardCodeDto
    {
        /// <summary>
        /// 楼栋代号
        /// </summary>
        public string? BuildingCode { get; set; }

        /// <summary>
        /// 楼层号
        /// </summary>
        public string? LayerCode { get; set; }

        /// <summary>
        /// 房间号
        /// </summary>
        public string? RoomCode { get; set; }

        /// <summary>
        /// 复式房间号
        /// </summary>
        public string? SubRoomCode { get; set; }

        /// <summary>
        /// 卡号
        /// </summary>
        public string? CardCode { get; set; }
    }
}
