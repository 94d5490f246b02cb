/*
 * Asks for an unregistered system by device code, with a registration type that may be null.
 */
namespace ObdaNo.Application.Contracts.Dtos.SystemRegister
{
    /// <summary>
    /// 获取未注册系统Dto
    /// </summary>
    public class GetUnRegisterDto
    {
        /// <summary>
        /// Being the only constructor, it makes callers supply both values when they create the
        /// object, though registerType may be null.
        /// </summary>
        public GetUnRegisterDto(string readerSn, int? registerType)
        {
            ReaderSn = readerSn;
            RegisterType = registerType;
        }

        /// <summary>
        /// 设备代码
        /// </summary>
        public string ReaderSn { get; set; }

        /// <summary>
        /// 设备注册类型
        /// </summary>
        public int? RegisterType { get; set; }
    }
}
