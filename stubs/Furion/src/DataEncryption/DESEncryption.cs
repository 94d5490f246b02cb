// Stand-in for Furion.DataEncryption's DES helper: DES (CBC, PKCS7) with key and IV taken from the MD5 of the key
// string (its hex text, upper or lower case as asked: key = first 8 characters, IV = next 8); text is UTF-8, the
// cipher text Base64.
using System.Security.Cryptography;
using System.Text;

namespace Furion.DataEncryption;

public static class DESEncryption
{
    public static string Encrypt(string text, string skey, bool uppercase = false)
    {
        using var des = Create(skey, uppercase);
        var bytes = Encoding.UTF8.GetBytes(text);
        return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
    }

    public static string Decrypt(string hash, string skey, bool uppercase = false)
    {
        using var des = Create(skey, uppercase);
        var bytes = Convert.FromBase64String(hash);
        return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
    }

    private static DES Create(string skey, bool uppercase)
    {
        var md5 = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(skey)));
        md5 = uppercase ? md5.ToUpperInvariant() : md5.ToLowerInvariant();
        var des = DES.Create();
        des.Key = Encoding.ASCII.GetBytes(md5[..8]);
        des.IV = Encoding.ASCII.GetBytes(md5.Substring(8, 8));
        des.Mode = CipherMode.CBC;
        des.Padding = PaddingMode.PKCS7;
        return des;
    }
}
