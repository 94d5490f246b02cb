/*
 * Parses strings into numbers, bytes, times and unmanaged ANSI pointers, returning 0, a caller
 * default or null when parsing fails, and reformats text. ToBytes is the hex parser:
 * CheakHexString first normalizes separators, prefixes and long digit runs, then ToBytes pairs the
 * digits. ToReverseUInt, ToReverseInt and ExtendNumber's ToHexReverse all feed their hex through
 * it. ReplaceSqlChar strips listed characters and keywords, repeating until a pass changes
 * nothing. EreaseLockNoZero and AddLockNoZero strip and restore zero padding in dot-separated
 * numbers.
 */
using Infrastructure.Shared.Extensions.BaseType;
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Z.ExtensionMethods.VB;

namespace Infrastructure.Shared.Extensions;

public static class ExtendString
{
    public static byte ToByte(this string str)
    {
        // TryParse uses the current culture; null, empty, out-of-range or non-numeric text gives
        // 0, the same as a parsed "0".
        return byte.TryParse(str, out var temp) ? temp : (byte)0;
    }

    public static uint ToUInt(this string str)
    {
        return uint.TryParse(str, out var temp) ? temp : 0;
    }

    public static short ToShort(this string str)
    {
        return short.TryParse(str, out var temp) ? temp : (short)0;
    }

    public static ushort ToUshort(this string str)
    {
        return ushort.TryParse(str, out var temp) ? temp : (ushort)0;
    }

    public static byte[] GetBytes(this string str)
    {
        // null is encoded as the empty string, giving an empty array.
        return Encoding.UTF8.GetBytes(str ?? "");
    }

    public static nint ToIntPtr(this string str)
    {
        // Allocates unmanaged memory holding the ANSI form of the string; the caller must free it
        // with Marshal.FreeHGlobal.
        return Marshal.StringToHGlobalAnsi(str);
    }

    public static int ToInt(this string str, int defaultValue = 0)
    {
        return int.TryParse(str, out var num) ? num : defaultValue;
    }

    public static int? ToNullInt(this string str, int? defaultValue = default)
    {
        // On failure returns defaultValue, which is null unless the caller supplies one.
        return int.TryParse(str, out var num) ? num : defaultValue;
    }


    public static uint? ToNullUlInt(this string str, uint? defaultValue = default)
    {
        return uint.TryParse(str, out var num) ? num : defaultValue;
    }


    public static byte[] ToBytes(this string hexString)
    {
        if (string.IsNullOrWhiteSpace(hexString))
        {
            return [];
        }

        // After cleaning, only uppercase hex digits and whitespace remain; if nothing is left, the
        // loop runs zero times and an empty array is returned.
        hexString = CheakHexString(hexString);
        // Only spaces are removed, so separate single digits merge: "1 2" and "0x1,0x2" both
        // become "12", one byte 0x12.
        hexString = hexString.Replace(" ", "", StringComparison.OrdinalIgnoreCase);

        int length = hexString.Length / 2;
        string lastChar = "";
        // An odd count leaves one trailing digit, stored as its own byte: "AB C" becomes "ABC" and
        // yields 0xAB, 0x0C.
        if (hexString.Length % 2 != 0)
        {
            lastChar = hexString.Substring(length * 2, 1);
            length++;
        }


        var returnBytes = new byte[length];

        for (int i = 0; i < hexString.Length / 2; i++)
        {
            var tmpValue = hexString.Substring(i * 2, 2);
            returnBytes[i] = Convert.ToByte(tmpValue, 16);
        }

        if (!string.IsNullOrEmpty(lastChar))
        {
            returnBytes[length - 1] = Convert.ToByte(lastChar, 16);
        }

        return returnBytes;
    }


    private static string CheakHexString(string strBuffHex)
    {
        strBuffHex = strBuffHex.Trim();
        // Commas, ASCII or full-width, become spaces so comma-separated lists split like
        // space-separated ones.
        strBuffHex = strBuffHex.Replace(',', ' ');
        strBuffHex = strBuffHex.Replace('，', ' ');
        // Prefixes go before the character filter, which would drop only the 'x' and leave a stray
        // 0, turning "0x1F" into "01F".
        strBuffHex = strBuffHex.Replace("0x", "", StringComparison.OrdinalIgnoreCase);
        strBuffHex = strBuffHex.Replace("0X", "", StringComparison.OrdinalIgnoreCase);

        // Deletes every character that is neither a hex digit nor whitespace, ignoring case.
        var res = Regex.Replace(strBuffHex, "(?i)[^a-f\\d\\s]+", "");
        // Runs of three or more digits are split into space-separated pairs with a lone remainder
        // given a leading zero, e.g. "ABC" becomes "AB 0C".
        var res2 = Regex.Replace(res, "\\w{3,}", m =>
            string.Join(" ", Regex.Split(m.Value, "(?<=\\G\\w{2})(?!$)")
                .Select(x => x.PadLeft(2, '0')).ToArray()));
        res2=res2.ToUpper(CultureInfo.InvariantCulture);
        return res2;
    }

    /// <summary>
    /// Parses with the current culture; null and unparsable text both give null.
    /// </summary>
    public static TimeOnly? ToTimeOnly(this string? thisValue) => thisValue == null
            ? null :
            TimeOnly.TryParse(thisValue, out var dateOut) ? dateOut : null;

    public static uint ToReverseUInt(this string hexString)
    {
        if (hexString == null)
        {
            return 0;
        }

        // A leading 0 on an odd count aligns pairs from the right: "ABC" becomes "0ABC", bytes
        // 0x0A, 0xBC, rather than 0xAB, 0x0C.
        if (hexString.Length % 2 != 0)
        {
            hexString = "0" + hexString;
        }

        hexString = hexString.ToBytes().ToReverse().ToHexString("");

        // Convert.ToUInt32 with base 16 throws OverflowException for more than eight significant
        // digits.
        return Convert.ToUInt32(hexString, 16);
    }

    public static int ToReverseInt(this string hexString)
    {
        if (hexString == null)
        {
            return 0;
        }

        if (hexString.Length % 2 != 0)
        {
            hexString = "0" + hexString;
        }

        hexString = hexString.ToBytes().ToReverse().ToHexString("");
        // Eight-digit results with the high bit set come back negative, e.g. "FFFFFFFF" → -1.
        return Convert.ToInt32(hexString, 16);
    }


    public static string ReplaceSqlChar(this string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return string.Empty;
        }

        // input holds the text before this pass so the end can tell whether anything was removed;
        // each changing pass makes the text shorter, so the recursion ends, e.g. "selselectect"
        // becomes "select", then "".
        var input = str;
        // Sql注入过滤
        str = str.Replace("'", "", StringComparison.OrdinalIgnoreCase);
        str = str.Replace(";", "", StringComparison.OrdinalIgnoreCase);
        str = str.Replace(",", "", StringComparison.OrdinalIgnoreCase);
        str = str.Replace("?", "", StringComparison.OrdinalIgnoreCase);
        str = str.Replace("<", "", StringComparison.OrdinalIgnoreCase);
        str = str.Replace(">", "", StringComparison.OrdinalIgnoreCase);
        str = str.Replace("(", "", StringComparison.OrdinalIgnoreCase);
        str = str.Replace(")", "", StringComparison.OrdinalIgnoreCase);
        str = str.Replace("@", "", StringComparison.OrdinalIgnoreCase);
        str = str.Replace("=", "", StringComparison.OrdinalIgnoreCase);
        str = str.Replace("+", "", StringComparison.OrdinalIgnoreCase);
        str = str.Replace("*", "", StringComparison.OrdinalIgnoreCase);
        str = str.Replace("&", "", StringComparison.OrdinalIgnoreCase);
        str = str.Replace("#", "", StringComparison.OrdinalIgnoreCase);
        str = str.Replace("%", "", StringComparison.OrdinalIgnoreCase);
        str = str.Replace("$", "", StringComparison.OrdinalIgnoreCase);

        //反sql注入代码			
        str = Regex.Replace(str, "select", "", RegexOptions.IgnoreCase);
        // Patterns are plain text matched anywhere, ignoring case, so they also come out of longer
        // words, e.g. "Orange" becomes "ange".
        str = Regex.Replace(str, "insert", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "delete from", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "count", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "drop table", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "truncate", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "asc", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "mid", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "char", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "xp_cmdshell", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "exec master", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "net localgroup administrators", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "and", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "net user", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "or", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "net", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "-", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "delete", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "drop", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "script", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "update", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "and", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "chr", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "master", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "truncate", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "declare", "", RegexOptions.IgnoreCase);
        str = Regex.Replace(str, "mid", "", RegexOptions.IgnoreCase);
        // A removal can join the text around it into another keyword, so the filter runs again
        // until nothing changes.
        return str == input ? str : str.ReplaceSqlChar();
    }

    public static bool IsHexString(this string hexString)
    {
        if (ExtendObject.IsNullOrEmpty(hexString))
        {
            return false;
        }

        bool isHex = false;

        for (int i = 0; i < hexString.Length; i++)   // 这一层如果非[A-Fa-f0-9]，则返回false 
        {
            // Each character is tested alone, so the first non-hex character returns false;
            // otherwise the last result, true, is returned.
            isHex = Regex.IsMatch(hexString[i].ToString(), "[A-Fa-f0-9]+$");
            if (!isHex) return isHex;
        }

        return isHex;
    }


    public static string EreaseLockNoZero(this string lockNo)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(lockNo))
            {
                return string.Empty;
            }

            // Each dot-separated part is trimmed and loses its leading zeros, e.g. "001.002.00034"
            // → "1.2.34"; an all-zero part becomes empty, so "000.5" gives ".5".
            return
                lockNo.Split(['.'], StringSplitOptions.None).Select(p => p.Trim().TrimStart('0')).ToList().Join(".", false);
        }
        catch (Exception)
        {
            // Any exception returns the input as given, or an empty string for null.
            return lockNo ?? string.Empty;
        }
    }

    /// <summary>
    /// 自动补0
    /// </summary>
    /// <param name="lockNo"></param>
    /// <returns></returns>
    public static string AddLockNoZero(this string lockNo)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(lockNo))
            {
                return string.Empty;
            }

            // A three-part number ending in a letter gets that letter split off as a fourth part,
            // e.g. "1.2.34A" becomes "1.2.34.A".
            if (lockNo.Split(['.'], StringSplitOptions.None).Length == 3)
            {
                char lastChar = lockNo[^1];
                if (lastChar.ToUpper(CultureInfo.InvariantCulture) is >= 'A' and <= 'Z')
                {
                    lockNo = lockNo[..^1] + "." + lastChar;
                }
            }

            var arrStrings = lockNo.Split(['.'], StringSplitOptions.None).Select(p => p.Trim()).ToList();

            // The first two parts are padded to 3 digits and the third to 5; padding never
            // shortens longer parts and later parts stay as they are, so "1.2.34.A" gives parts
            // 001, 002, 00034 and A.
            if (arrStrings.Count >= 1)
            {
                arrStrings[0] = arrStrings[0].PadLeft(3, '0');
            }

            if (arrStrings.Count >= 2)
            {
                arrStrings[1] = arrStrings[1].PadLeft(3, '0');
            }

            if (arrStrings.Count >= 3)
            {
                arrStrings[2] = arrStrings[2].PadLeft(5, '0');
            }

            return arrStrings.Join(".", false);
        }
        catch (Exception)
        {
            // Any exception returns the input as given, or an empty string for null.
            return lockNo ?? string.Empty;
        }
    }
}
