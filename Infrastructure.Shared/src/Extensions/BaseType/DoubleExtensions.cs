/*
 * Converts double and float values to decimal, optionally rounding to a given number of decimal
 * places.
 */
using System;

namespace Infrastructure.Shared.Extensions.BaseType;

public static class DoubleExtensions
{
    /// <summary>
    /// The cast throws OverflowException for NaN, infinities or magnitudes beyond decimal's range.
    /// </summary>
    public static decimal ToDecimal(this double num) => (decimal)num;
    public static decimal ToDecimal(this double num, int precision, MidpointRounding mode = MidpointRounding.AwayFromZero) => Math.Round((decimal)num, precision, mode);
    public static decimal ToDecimal(this float num) => (decimal)num;
    public static decimal ToDecimal(this float num, int precision, MidpointRounding mode = MidpointRounding.AwayFromZero) => Math.Round((decimal)num, precision, mode);
}
