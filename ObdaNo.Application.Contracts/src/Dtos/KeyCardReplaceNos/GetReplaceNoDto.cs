/*
 * Asks for a key card's replacement number by card type code, with an IsReplaceOld flag and an
 * optional room name.
 */
namespace ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos
{
    /// <summary>
    /// 获取钥匙卡重挂号
    /// </summary>
    public class GetReplaceNoDto
    {
        /// <summary>
        /// Leaves CardTypeCode at 0, IsReplaceOld false and RoomName null.
        /// </summary>
        public GetReplaceNoDto()
        {
        }

        /// <summary>
        /// Only cardType is required, so new GetReplaceNoDto(2) gives IsReplaceOld false and a null
        /// RoomName.
        /// </summary>
        public GetReplaceNoDto(byte cardType, bool isReplaceOld = false, string? roomName = null)
        {
            CardTypeCode = cardType;
            IsReplaceOld = isReplaceOld;
            RoomName = roomName;
        }

        /// <summary>
        /// 钥匙卡类型代码
        /// </summary>
        public byte CardTypeCode { get; set; }

        /// <summary>
        /// 是否见卡者修改
        /// </summary>
        public bool IsReplaceOld { get; set; }

        /// <summary>
        /// 房间名称
        /// </summary>
        public string? RoomName { get; set; }
    }
}
