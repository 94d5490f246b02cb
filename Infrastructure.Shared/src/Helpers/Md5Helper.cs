/*
 * Hashes text with MD5 and returns the hash as lowercase hex, and separately encodes each
 * character of a string as three base-36 digits.
 */
using System.Security.Cryptography;
using System.Text;

namespace Infrastructure.Shared.Helpers
{
    public class Md5Helper
    {
        /// <summary>
        ///MD5加密
        /// </summary>
        /// <param name="str"></param>
        /// <param name="bit">32 or 16</param>
        /// <returns></returns>
        public static string Md5(string str, int bit = 32)
        {
            MD5 md5 = MD5.Create();
            // A null string is hashed as the empty string.
            byte[] md5s = md5.ComputeHash(Encoding.UTF8.GetBytes(str ?? ""));
            StringBuilder sb = new();
            foreach (var item in md5s)
            {
                sb.Append(item.ToString("x2"));
            }
            if (bit == 16)
                return sb.ToString()[8..24];
            if (bit == 32)
                return sb.ToString();
            return string.Empty;
        }

        #region 生成验证码

        /// <summary>
        /// 生成验证码
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetCode(string str)
        {
            string code = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            int shu = code.Length;
            char[] ch = code.ToCharArray();
            string strcode = "";
            for (int i = 0; i < str.Length; i++)
            {
                char ch1 = str[i];
                int yushu16 = ch1 % shu;
                int shang16 = (ch1 - yushu16) / shu;
                int yushu_fen16 = shang16 % shu;
                int shang_fen16 = (shang16 - yushu_fen16) / shu % shu;
                // Each character becomes three digits from the code table. For example, 'A' (65)
                // gives 65 % 36 = 29, 'T', then 65 / 36 = 1, '1', then 1 / 36 = 0, '0', so the
                // result is "01T". Values above 46655 wrap in the top digit.
                strcode = strcode + ch[shang_fen16] + ch[yushu_fen16] + ch[yushu16];
            }
            return strcode;
        }

        #endregion 生成验证码
    }
}
