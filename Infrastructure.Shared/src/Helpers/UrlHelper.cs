using System;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// 网址校验
    /// </summary>
    public static class UrlHelper
    {
        /// <summary>
        /// 是否为有效的 http/https 绝对网址
        /// </summary>
        public static bool IsVaildUrl(string url)
        {
            return IsVaildUrl(url, out _, true);
        }

        /// <summary>
        /// 是否为有效的绝对网址
        /// </summary>
        /// <param name="uri">解析得到的网址</param>
        /// <param name="httpOnly">是否只接受 http/https</param>
        public static bool IsVaildUrl(string url, out Uri uri, bool httpOnly)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return false;
            }
            return !httpOnly || uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
        }
    }
}
