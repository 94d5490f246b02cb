/*
 * Supplies shared converters as static properties. Each converter is built on first access through
 * ValueConverter.Create and cached in its backing field, so every binding that names the same
 * property reuses one instance. Converters created with a null back function throw
 * NotImplementedException on ConvertBack and suit one-way bindings only. DateToDateTime,
 * TimeToDateTime, EmptyToNull, EmptyToZero, EmptyToDate and DecimalToInt also convert back.
 * AverageWidthConverter hands out one cached instance of the multi-value width converter.
 */
using Infrastructure.Shared.Extensions;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Z.ExtensionMethods.VB;

namespace WinWpf.Shared.Converters;

public class Converters
{
    /// <summary>
    /// bool取反
    /// </summary>
    public static IValueConverter BoolNegation
    {
        get
        {
            // The source is cast to bool, so a null source arrives as false and yields true.
            return boolNegation ??= ValueConverter.Create<bool, bool>(sourceArgs =>
            {
                return !sourceArgs.Value;
            }, null);
        }
    }
    static IValueConverter? boolNegation;
    /// <summary>
    /// bool转visibility
    /// </summary>
    public static IValueConverter BooleanToVisibility
    {
        get
        {
            return booleanToVisibility ??= ValueConverter.Create<bool, Visibility>(sourceArgs =>
            {
                // False, including a null source, gives Collapsed, so the element takes no layout
                // space.
                return sourceArgs.Value ? Visibility.Visible : Visibility.Collapsed;
            }, null);
        }
    }
    static IValueConverter? booleanToVisibility;
    /// <summary>
    /// 时间types转string
    /// </summary>
    public static IValueConverter DateTimeToString
    {
        get
        {
            return dateTimeToString ??= ValueConverter.Create<DateTime, string>(sourceArgs =>
            {
                // Formats with the current culture's general date-and-time pattern, so the time
                // part is included. A null source arrives as DateTime.MinValue.
                return sourceArgs.Value.ToString(CultureInfo.CurrentCulture);
            }, null);
        }
    }
    static IValueConverter? dateTimeToString;
    /// <summary>
    /// Date转DateTime转换器
    /// </summary>
    public static IValueConverter DateToDateTime
    {
        get
        {
            return dateToDateTime ??= ValueConverter.Create<DateOnly, DateTime>(sourceArgs =>
            {
                // Forward turns the DateOnly source into a DateTime for DateTime-based controls.
                // ConvertBack turns the edited DateTime back into a DateOnly.
                return sourceArgs.Value.ToDateTime();
            }, targetArgs =>
            {
                return targetArgs.Value.ToDate();
            });
        }
    }
    static IValueConverter? dateToDateTime;
    /// <summary>
    /// Time转DateTime转换器
    /// </summary>
    public static IValueConverter TimeToDateTime
    {
        get
        {
            return timeToDateTime ??= ValueConverter.Create<TimeOnly, DateTime>(sourceArgs =>
            {
                // Same pattern as DateToDateTime, for TimeOnly values.
                return sourceArgs.Value.ToDateTime();
            }, targetArgs =>
            {
                return targetArgs.Value.ToTime();
            });
        }
    }
    static IValueConverter? timeToDateTime;
    /// <summary>
    /// int转visibility
    /// </summary>
    public static IValueConverter IntToVisibility
    {
        get
        {
            return intToVisibility ??= ValueConverter.Create<int, Visibility>(sourceArgs =>
            {
                // The visibility is inverted: a count of 0 shows the element, for example an
                // empty-state view, while 3 collapses it. A null source arrives as 0 and is shown.
                return sourceArgs.Value == 0 ? Visibility.Visible : Visibility.Collapsed;
            }, null);
        }
    }
    static IValueConverter? intToVisibility;
    /// <summary>
    /// string转visibility
    /// </summary>
    public static IValueConverter StringToVisibility
    {
        get
        {
            return stringToVisibility ??= ValueConverter.Create<string, Visibility>(sourceArgs =>
            {
                // Also inverted: null, empty or whitespace text gives Visible, and any other text
                // gives Collapsed.
                return sourceArgs.Value.IsNullOrWhiteSpace() ? Visibility.Visible : Visibility.Collapsed;
            }, null);
        }
    }
    static IValueConverter? stringToVisibility;
    /// <summary>
    /// 空字符串转换器
    /// </summary>
    public static IValueConverter EmptyToNull
    {
        get
        {
            return emptyToNull ??= ValueConverter.Create<object, object?>(sourceArgs =>
            {
                return sourceArgs.Value;
            }, targetArgs =>
            {
                // Forward passes the value through unchanged. On the way back, any value whose
                // text form is null, empty or whitespace becomes null, so a cleared text box gives
                // null rather than an empty string.
                return string.IsNullOrWhiteSpace(targetArgs.Value?.ToString()) ? null : targetArgs.Value;
            });
        }
    }
    static IValueConverter? emptyToNull;
    /// <summary>
    /// 值为空返回零计算器
    /// </summary>
    public static IValueConverter EmptyToZero
    {
        get
        {
            return emptyToZero ??= ValueConverter.Create<object, object>(sourceArgs =>
            {
                return sourceArgs.Value;
            }, targetArgs =>
            {
                // Blank input goes back as the boxed int 0, and other values are returned
                // unchanged.
                return string.IsNullOrWhiteSpace(targetArgs.Value?.ToString()) ? 0 : targetArgs.Value;
            });
        }
    }
    static IValueConverter? emptyToZero;
    /// <summary>
    /// 值为空返回当前日期计算器
    /// </summary>
    public static IValueConverter EmptyToDate
    {
        get
        {
            return emptyToDate ??= ValueConverter.Create<object, object>(sourceArgs =>
            {
                return sourceArgs.Value;
            }, targetArgs =>
            {
                // Blank input goes back as today's local date at midnight.
                return string.IsNullOrWhiteSpace(targetArgs.Value?.ToString()) ? DateTime.Now.Date : targetArgs.Value;
            });
        }
    }
    static IValueConverter? emptyToDate;
    /// <summary>
    /// 字符串分割计算器
    /// <para>默认从指定分隔符左侧开始，正数 0 开始，超出返回空</para>
    /// <para>Parameter 格式：| 1,1,- |</para>
    /// <para>1. 分割字符串，最常用的 "-"</para>
    /// <para>2. 取出集合中的指定下标，当取不到值时，返回空，可以带空格，也可以不带，这样得到字符串前面的 "|" 空格也会被忽略，逗号必带</para>
    /// <para>3. 当取不到值时得到的默认值，非必填，可选，用于方便快捷的拼接字符串，可以带空格，也可以不带</para>
    /// </summary>
    public static IValueConverter Split
    {
        get
        {
            return split ??= ValueConverter.Create<string, string>(sourceArgs =>
            {
                if (sourceArgs.Value.IsNullOrWhiteSpace())
                    return string.Empty;

                var value = sourceArgs.Parameter?.ToString();
                if (value.IsNullOrWhiteSpace())
                    return string.Empty;

                // 逗号
                var splitArray = value!.Split(',');

                // 分隔符 | - 等
                var symbol = splitArray[0].Trim();
                // The separator is trimmed, so a separator made only of whitespace cannot be used
                // and yields an empty string.
                if (symbol.IsNullOrWhiteSpace())
                    return string.Empty;

                // 取出指定下标
                var index = splitArray[1].ToInt(0);
                // A negative index means no part is selected, so an empty string is returned.
                if (index < 0)
                    return string.Empty;

                // 取不到时，拼接的数据 | : // 等
                var another = splitArray.Length > 2 ? splitArray[2].Trim() : string.Empty;

                // Splitting keeps empty entries, so "A--B" with "-" gives "A", "" and "B".
                var splitArray2 = sourceArgs.Value!.Split(symbol);
                // "A-B-C" with parameter "-,1" returns "B". With "-,5,none" the last index is 2,
                // so "none" is returned, and without a third part the result is an empty string.
                return splitArray2.Length - 1 >= index ? splitArray2[index] : another;

            }, null);
        }
    }
    static IValueConverter? split;
    /// <summary>
    /// Int类型转换器
    /// </summary>
    public static IValueConverter DecimalToInt
    {
        get
        {
            return decimalToInt ??= ValueConverter.Create<decimal?, int>(sourceArgs =>
            {
                // A null decimal becomes 0. The cast truncates toward zero, so 3.9 gives 3 and
                // -3.9 gives -3, and a value outside the int range throws OverflowException.
                // ConvertBack widens the int to decimal without loss.
                return (int)sourceArgs.Value.GetValueOrDefault();
            }, targetArgs =>
            {
                return (decimal)targetArgs.Value;
            });
        }
    }
    static IValueConverter? decimalToInt;
    /// <summary>
    /// Grid列平均宽度计算器
    /// <para>Value[0]: Grid.ActualWidth</para>
    /// <para>Value[1]: 列数 (int)</para>
    /// <para>Parameter: 额外的总预留宽度，如状态栏图标宽 + 滚动条宽</para>
    /// </summary>
    public static IMultiValueConverter AverageWidthConverter
    {
        get
        {
            // Built directly rather than through ValueConverter.Create, because it takes several
            // bound values.
            return averageWidthConverter ??= new AverageWidthConverter();
        }
    }
    static IMultiValueConverter? averageWidthConverter;
}
