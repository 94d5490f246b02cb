/*
 * Extension methods for integer values: hex text, enum and port checks, nullable-aware arithmetic
 * and padding, bit and colour reads, letter labels and an atomic increment. Most are independent
 * one-liners. The ToHexReverse overloads send their hex text through ExtendString.ToBytes, so that
 * parser's cleaning and odd-length rules apply to them.
 */
using Infrastructure.Shared.Helpers;
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace Infrastructure.Shared.Extensions;

public static class ExtendNumber
{
    /// <summary>
    ///   堆空间
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public static nint AllocHGlobal(this int num)
    {
        // Allocates num bytes of unmanaged memory; the caller owns the pointer and must release it
        // with Marshal.FreeHGlobal.
        return Marshal.AllocHGlobal(num);
    }

    public static string ToHex(this uint value, int? totalWidth = null)
    {
        // Convert.ToString has no uint overload, so the long one is used, giving lowercase
        // unsigned hex, e.g. 255 → "ff"; totalWidth pads but never truncates.
        var b = Convert.ToString(value, 16);

        if (totalWidth.HasValue)
        {
            b = b.PadLeft(totalWidth.Value, '0');
        }

        var result = b.ToUpper(CultureInfo.InvariantCulture);
        return result;
    }

    public static string ToHexReverse(this uint value, int? totalWidth = null)
    {
        // Without a width, an odd digit count reaches ToBytes unpaired, e.g. 0xABC gives "ABC",
        // parsed as bytes 0xAB, 0x0C before ToReverse and ToHexString.
        string hex = ToHex(value, totalWidth);
        return hex.ToBytes().ToReverse().ToHexString("");
    }

    public static string ToHex(this int value, int? totalWidth = null)
    {
        // Negative values come out as eight two's-complement digits, e.g. -1 → "ffffffff".
        var b = Convert.ToString(value, 16);
        if (totalWidth.HasValue)
        {
            b = b.PadLeft(totalWidth.Value, '0');
        }

        var result = b.ToUpper(CultureInfo.InvariantCulture);
        return result;
    }

    public static string ToHexReverse(this int value, int? totalWidth = null)
    {
        string hex = ToHex(value, totalWidth);
        return hex.ToBytes().ToReverse().ToHexString("");
    }

    public static bool ToEnum<T>(this int val, out T outVal)
        where T : struct
    {
        // Enum.TryParse accepts any numeric string, so it succeeds for every int; IsDefined then
        // keeps only values that name a member, e.g. 3 fails for an enum whose members are 1 and
        // 2.
        if (Enum.TryParse(val.ToString(), out T tempOutVal) &&
                Enum.IsDefined(typeof(T), tempOutVal))
        {
            outVal = tempOutVal;
            return true;
        }
        outVal = default;
        return false;
    }

    public static bool IsPort(this int @this)
    {
        return IPHelper.IsIPPort(@this.ToString());
    }

    /// <summary>
    ///是（）的延伸
    ///  
    /// 空整数类型？数字
    /// 活动：要添加到 Num 的数字
    /// {输出}:Num +活动
    /// </summary>
    public static int Add(this int @this, int addNum)
    {
        return @this + addNum;
    }

    public static int Add(this int? @this, int addNum)
    {
        // A null operand counts as 0, so a null int? plus 5 returns 5.
        return @this.GetValueOrDefault() + addNum;
    }

    public static short Add(this short @this, short addNum)
    {
        // short and byte sums are computed as int and cast back, so in an unchecked context they
        // wrap, e.g. byte 250 + 10 → 4.
        return (short)(@this + addNum);
    }

    public static short Add(this short? @this, short addNum)
    {
        return (short)(@this.GetValueOrDefault() + addNum);
    }

    public static byte Add(this byte @this, byte addNum)
    {
        return (byte)(@this + addNum);
    }

    public static byte Add(this byte? @this, byte addNum)
    {
        return (byte)(@this.GetValueOrDefault() + addNum);
    }

    /// <summary>
    ///是（）的延伸
    ///  
    /// 空整数类型？数字
    /// 活动：要添加到 Num 的数字
    /// {输出}:Num +负活动
    /// </summary>
    public static int Subtract(this int @this, int addNum)
    {
        return @this - addNum;
    }

    public static int Subtract(this int? @this, int addNum)
    {
        return @this.GetValueOrDefault() - addNum;
    }

    public static int Subtract(this short @this, short addNum)
    {
        // Unlike Add, the short overloads return int, so nothing wraps: short.MinValue - 1 gives
        // -32769.
        return @this - addNum;
    }

    public static int Subtract(this short? @this, short addNum)
    {
        return @this.GetValueOrDefault() - addNum;
    }
    public static string PadLeft(this int @this, int totalWidth, char paddingChar)
    {
        return @this.ToString().PadLeft(totalWidth, paddingChar);
    }

    public static string PadLeft(this int? @this, int totalWidth, char paddingChar)
    {
        // null is written as "0" before padding, e.g. null with width 3 and '0' → "000".
        return (@this?.ToString() ?? "0").PadLeft(totalWidth, paddingChar);
    }

    public static string PadLeft(this short @this, int totalWidth, char paddingChar)
    {
        return @this.ToString().PadLeft(totalWidth, paddingChar);
    }

    public static string PadLeft(this short? @this, int totalWidth, char paddingChar)
    {
        return (@this?.ToString() ?? "0").PadLeft(totalWidth, paddingChar);
    }

    public static string ToCharString(this int @this)
    {
        // The cast keeps the low 16 bits as one UTF-16 code unit, e.g. 65 → "A".
        return ((char)@this).ToString();
    }

    public static byte GetBit(this int num, byte n)
    {
        string b = Convert.ToString(num, 2);
        // Padding to 32 digits puts bit 0 at index 31, so n counts from the least significant bit:
        // 5 ("…101") gives 1 for n=0 and 0 for n=1; n above 31 indexes out of range and throws.
        b = b.PadLeft(32, '0');
        // 从右向左的
        return (byte)((b[31 - n] == '1') ? 1 : 0);
    }


    public static string ToHexColor(this int? value)
    {
        // Color.FromArgb unpacks the int as ARGB, and ToHtml writes an unnamed colour as "#RRGGBB"
        // without alpha, e.g. 0xFF336699 → "#336699"; null gives an empty string.
        return value == null ? string.Empty : ColorTranslator.ToHtml(Color.FromArgb(value.Value)).ToUpper(CultureInfo.InvariantCulture);
    }



    /// <summary>
    ///  转换0表示A, 转换1表示B, 以此类推, 26表示AA
    ///  <example>
    ///0--<![CDATA[>]]>A, 1--<![CDATA[>]]>B, 25--<![CDATA[>]]>Z, 26--<![CDATA[>]]>AA, 27--<![CDATA[>]]>AB
    ///  </example>
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public static string ToLetters(this int i)
    {
        if (i < 0)
        {
            return string.Empty;
        }

        // Shifting to 1-based makes the digits run 1..26 with no zero digit, so 25 ends as "Z" and
        // 26 rolls to "AA".
        i += 1;

        string result = string.Empty;
        while (i > 0)
        {
            // Subtracting 1 before % and / keeps each digit in 0..25: for 27, i=28 gives index 1
            // ('B'), then i=1 gives index 0 ('A'), so the result is "AB".
            int index = (i - 1) % 26;
            char ch = (char)('A' + index);
            result = ch + result;
            i = (i - 1) / 26;
        }

        return result;
    }

    public static int Increment(this ref int @this)
    {
        // Atomically adds 1 to the caller's variable and returns the new value; int.MaxValue wraps
        // to int.MinValue.
        return Interlocked.Increment(ref @this);
    }
}
