using System.Globalization;
using System.Threading;

namespace Infrastructure.Shared.Models
{
    /// <summary>
    /// 客户端运行时变量（登录用户、发卡器、当前卡片等）
    /// </summary>
    public class ClientVar
    {
        /// <summary>
        /// 登录用户编号
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 登录用户名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 当前语言代码
        /// </summary>
        public string LanguageCode { get; set; }

        /// <summary>
        /// 系统授权码
        /// </summary>
        public string AuthorKey { get; set; }

        /// <summary>
        /// 是否正在制卡
        /// </summary>
        public bool? IsMakingCard { get; set; }

        /// <summary>
        /// 是否正在读卡
        /// </summary>
        public bool? IsReadingCard { get; set; }

        /// <summary>
        /// 发卡器是否已连接
        /// </summary>
        public bool? ReaderConnected { get; set; }

        /// <summary>
        /// 手持机是否已连接
        /// </summary>
        public bool? HandSimConnected { get; set; }

        /// <summary>
        /// 发卡器连接次数
        /// </summary>
        public int ConnectTimes { get; set; }

        /// <summary>
        /// 发卡器类型
        /// </summary>
        public ReaderType? ReaderType { get; set; }

        /// <summary>
        /// 发卡器信息
        /// </summary>
        public READER_INFO? ReaderInfo { get; set; }

        /// <summary>
        /// 是否启用消费
        /// </summary>
        public bool? EnableConsume { get; set; }

        /// <summary>
        /// 是否启用远程发卡
        /// </summary>
        public bool? EnableRemoteIssue { get; set; }

        /// <summary>
        /// 读卡密码（LS_GetCardInformation 的 infoPsw，默认与其缺省值相同）
        /// </summary>
        public int LockUserCode { get; set; } = 1720210858;

        /// <summary>
        /// 当前卡片信息
        /// </summary>
        public CARD_INFO? CurrCardInfo { get; set; }

        /// <summary>
        /// 上一张卡片信息
        /// </summary>
        public CARD_INFO? LastCardInfo { get; set; }

        /// <summary>
        /// 当前卡号
        /// </summary>
        public string CurrCardCode { get; set; }

        /// <summary>
        /// 上一张卡号
        /// </summary>
        public string LastCardCode { get; set; }

        /// <summary>
        /// 当前卡类型
        /// </summary>
        public int? CurrCardTypeCode { get; set; }

        /// <summary>
        /// 当前卡状态
        /// </summary>
        public int? CurrCardState { get; set; }

        /// <summary>
        /// 当前线程的界面语言与 LanguageCode 不同时切换（后台线程用）
        /// </summary>
        public void CheckLanguageIsChange()
        {
            if (string.IsNullOrEmpty(LanguageCode) || Thread.CurrentThread.CurrentUICulture.Name == LanguageCode)
            {
                return;
            }
            var culture = CultureInfo.GetCultureInfo(LanguageCode);
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
