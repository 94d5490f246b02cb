using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Infrastructure.Shared.JsonConverters
{
    /// <summary>
    /// 密码属性在 JSON 中加密保存：写入时 AES 加密（随机 IV 放在密文前）并转为 Base64，读取时解密。
    /// 读取到的值不是本转换器写出的密文时（如手工填写的明文），按原样返回。
    /// </summary>
    public class EncryptPasswordConverter : JsonConverter<string>
    {
        private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(typeof(EncryptPasswordConverter).FullName!));

        public override string? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var text = reader.GetString();
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            try
            {
                var data = Convert.FromBase64String(text);
                using var aes = Aes.Create();
                aes.Key = Key;
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using var decryptor = aes.CreateDecryptor();
                var plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                return Encoding.UTF8.GetString(plain);
            }
            catch (Exception e) when (e is FormatException or CryptographicException or ArgumentException)
            {
                return text;
            }
        }

        public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
        {
            if (string.IsNullOrEmpty(value))
            {
                writer.WriteStringValue(value);
                return;
            }
            using var aes = Aes.Create();
            aes.Key = Key;
            aes.GenerateIV();
            using var encryptor = aes.CreateEncryptor();
            var plain = Encoding.UTF8.GetBytes(value);
            var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
            var data = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(data, 0);
            cipher.CopyTo(data, aes.IV.Length);
            writer.WriteStringValue(Convert.ToBase64String(data));
        }
    }
}
