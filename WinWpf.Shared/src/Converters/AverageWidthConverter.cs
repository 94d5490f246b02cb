using Infrastructure.Shared.Extensions;
using System.Globalization;
using System.Windows.Data;

namespace WinWpf.Shared.Converters;

/// <summary>
/// DataGrid 列平均宽度计算器
/// <para>按传入列数动态平均分配可用宽度，预留滚动条宽度</para>
/// <para>values[0]: Grid.ActualWidth</para>
/// <para>values[1]: 列总数 (int)</para>
/// <para>parameter: 额外的总保留宽度，如状态栏图标宽 + 滚动条宽</para>
/// </summary>
public class AverageWidthConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Any other number of values, or a missing or unset one, yields NaN so the bound width
        // stays unset.
        if (values.Length != 2 || values[0] is not double || values[1] is not int)
            return double.NaN;

        double gridWidth = (double)values[0];
        int columnCount = (int)values[1];

        // Non-numeric or missing parameter counts as 0 reserved width.
        int totalReserved = parameter.ToInt(0);

        // Example: width 820, reserved 20, 4 columns gives 200 per column. A column count of 0
        // divides by zero and yields an infinite width.
        return (gridWidth - totalReserved) / columnCount;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
