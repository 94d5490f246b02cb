using System;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// AES 解密。本仓库中加密的值（*_PLACEHOLDER）已被隐藏，这里不解码任何值：
    /// 需要的值（如数据库连接串）由指向本机的配置提供。
    /// </summary>
    public static class AESHelper
    {
        /// <summary>
        /// 总是抛出异常：加密值已隐藏，无法也不会解码
        /// </summary>
        public static string DecryptAES(string cipherText, string key, string iv)
        {
            throw new NotSupportedException($"The encrypted value '{cipherText}' is hidden in this copy and is not decoded; supply the value through a setting for this machine (for the database: ConnectionStrings:Default).");
        }
    }
}
