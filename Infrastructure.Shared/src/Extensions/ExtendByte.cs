/*
 * Converts byte arrays to and from text, hex, reversed bit strings and marshalled structs, and
 * pads, joins, compares and reverses arrays. The text converters return an empty string for an
 * all-zero array and drop trailing NUL bytes, and the JSON byte converters build on them.
 */
using Infrastructure.Shared.Helpers;
using System;
using System.Linq;

namespace Infrastructure.Shared.Extensions;

public static class ExtendByte
{
    public static string ToUtf8String(this byte[] bytes)
    {
        // An empty array also passes All and gives an empty string; a null array throws from All.
        if (bytes.All(b => b == 0))
            return string.Empty;
        else
            return System.Text.Encoding.UTF8.GetString(bytes).TrimEnd('\0');
    }

    public static T ToStruct<T>(this byte[] bytes) where T : new()
    {
        return MarshalHelper.BytesToStruct<T>(bytes);
    }

    public static byte[] ToBytes<T>(this T structObj) where T: new()
    {
       return MarshalHelper.StructToBytes(structObj);
    }


    /// <summary>
    /// 在byte[]右邊加上padding值，並回傳(width < bytes時,回傳剪裁過的bytes)
    /// </summary>
    public static byte[] PadRight(this byte[] bytes, int width, byte paddingByte = 0)
    {
        // Equal length returns the same instance, not a copy, so later writes to the result change
        // the input.
        if (bytes.Length == width)
            return bytes;
        if (bytes.Length > width)
            return bytes.Take(width).ToArray();
        // Shorter input is copied into a new array and the rest filled: [1,2] with width 4 and
        // padding 0xFF gives [1,2,0xFF,0xFF].
        var temp = new byte[width];
        for (int i = 0; i < width; i++)
        {
            if (i > bytes.Length - 1)
                temp[i] = paddingByte;
            else
                temp[i] = bytes[i];
        }
        return temp;
    }

    public static string ToAsciiString(this byte[] bytes)
    {
        if (bytes.All(b => b == 0))
            return string.Empty;
        else
            return System.Text.Encoding.ASCII.GetString(bytes).TrimEnd('\0');
    }

    public static string ToAsciiString(this byte b)
    {
        return System.Text.Encoding.ASCII.GetString([b]).TrimEnd('\0');
    }

    /// <summary>
    /// 0x15 to "10101000"
    /// </summary>
    public static string ToBinReverse(this byte b, int? totalWidth = null)
    {
        // Convert.ToString drops leading zeros, so without totalWidth 0x06 gives "110" reversed to
        // "011"; with width 8 it pads to "00000110" and returns "01100000", least significant bit
        // first.
        string res = Convert.ToString(b, 2);
        if (totalWidth != null)
            res = res.PadLeft((int)totalWidth, '0');
        var charArray = res.ToCharArray();
        Array.Reverse(charArray);
        return new String(charArray);
    }

    /// <summary>
    /// 0x15 to "15"
    /// </summary>
    public static string ToHex(this byte b)
    {
        return b.ToString("X2");
    }

    public static byte[] Add(this byte[] bytes, byte[] b)
    {
        // Null on either side counts as empty; a new array is returned and neither input is
        // changed.
        bytes ??= Array.Empty<byte>();
        b ??= Array.Empty<byte>();
        var res = new byte[bytes.Length + b.Length];
        Buffer.BlockCopy(bytes, 0, res, 0, bytes.Length);
        Buffer.BlockCopy(b, 0, res, bytes.Length, b.Length);
        return res;
    }

    public static bool Equal(this byte[] bytes, byte[] b)
    {
        bytes ??= Array.Empty<byte>();
        b ??= Array.Empty<byte>();

        if (bytes.Length != b.Length)
            return false;
        for (int i = 0; i < bytes.Length; i++)
        {
            if (bytes[i] != b[i])
                return false;
        }
        return true;
    }

    /// <summary>
    /// 傳回byte[]值的16進制表示
    /// </summary>
    public static string ToHexString(this byte[] bytes, string sep = "")
    {
        string res = "";
        // Null, empty and all-zero arrays give an empty string; otherwise each byte becomes two
        // uppercase digits followed by sep, so [0x0A,0xFF] with "-" gives "0A-FF-".
        if (bytes == null || bytes.All(b => b == 0))
            return res;
        for (var i = 0; i < bytes.Length; i++)
        {
            res += bytes[i].ToString("X2") + sep;
        }
        return res.TrimEnd('\0');
    }

    /// <summary>
    /// 將byte[]反向並回傳
    /// </summary>
    public static byte[] ToReverse(this byte[] bytes)
    {
        // Reverses in place and returns the same array, so the caller's array is changed too.
        Array.Reverse(bytes);
        return bytes;
    }
}
