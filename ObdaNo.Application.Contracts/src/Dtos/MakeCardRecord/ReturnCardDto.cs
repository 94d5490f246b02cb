namespace ObdaNo.Application.Contracts.Dtos.MakeCardRecord
{
    /// <summary>
    /// 退卡Dto
    /// </summary>
    public class ReturnCardDto
    {
        /// <summary>
        /// 卡号
        /// </summary>
        public string? CardCode { get; set; }

        /// <summary>
        /// 卡状态
        /// </summary>
        public byte CardState { get; set; }

        /// <summary>
        /// 卡已操作标识
        /// </summary>
        public bool IsCardOperate { get; set; }

        /// <summary>
        /// 修改有效期标识
        /// </summary>
        public bool ChangeValidTime { get; set; }

        /// <summary>
        /// 更新用户状态为退房标识
        /// </summary>
        public bool SetUserStateLeaved { get; set; }

        /// <summary>
        /// 更新用户状态标识
        /// </summary>
        public bool UpdateUserState { get; set; }
    }
}
