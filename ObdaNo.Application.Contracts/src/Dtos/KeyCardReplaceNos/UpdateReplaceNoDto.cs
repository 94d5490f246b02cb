namespace ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos
{
    /// <summary>
    /// 更新钥匙卡重挂号Dto
    /// </summary>
    public class UpdateReplaceNoDto
    {
        /// <summary>
        /// 卡类型
        /// </summary>
        public byte CardTypeCode { get; set; }

        /// <summary>
        /// 房间信息ID
        /// </summary>
        public int? RoomInfoId { get; set; }

        /// <summary>
        /// 更新后的房间名称
        /// </summary>
        public string? RoomName { get; set; }

        /// <summary>
        /// 更新的重挂号
        /// </summary>
        public byte ReplaceNo { get; set; }
    }
}
