/*
 * Builds IValueConverter instances from delegates. Create wraps a forward function and an optional
 * backward function in a private converter. For each call, that converter packs the value, target
 * type, parameter and culture into a ConverterArgs and passes it to the matching delegate. Without
 * a backward function, ConvertBack throws NotImplementedException.
 */
using System.Globalization;
using System.Windows.Data;

namespace WinWpf.Shared.Converters;

/// <summary>
/// 值转换器
/// </summary>
public static class ValueConverter
{
    public static IValueConverter Create<TSource, TTarget>(
        Func<ConverterArgs<TSource>, TTarget> SourceToTarget,
        Func<ConverterArgs<TTarget>, TSource>? TargetToSource = null)
    {
        return new InnerValueConverter<TSource, TTarget>(SourceToTarget, TargetToSource);
    }

    /// <summary>
    /// The inner value converter
    /// </summary>
    class InnerValueConverter<TSource, TTarget>
            : IValueConverter
    {
        /// <summary>
        /// Both are set once by the constructor. SourceToTarget is required, while a null
        /// TargetToSource makes ConvertBack unsupported.
        /// </summary>
        private Func<ConverterArgs<TSource>, TTarget> SourceToTarget;
        private Func<ConverterArgs<TTarget>, TSource>? TargetToSource;

        public InnerValueConverter(Func<ConverterArgs<TSource>, TTarget> SourceToTarget, Func<ConverterArgs<TTarget>, TSource>? TargetToSource)
        {
            this.SourceToTarget = SourceToTarget;
            this.TargetToSource = TargetToSource;
        }

        public object Convert(object sourceValue, Type targetType, object parameter, CultureInfo culture)
        {
            // The incoming object is cast directly to TSource; a null becomes the default of TSource,
            // and a value of another type throws here instead of being converted.
            var args = new ConverterArgs<TSource>(sourceValue == null ? default! : (TSource)sourceValue, targetType, parameter, culture);
            return this.SourceToTarget.Invoke(args);
        }

        public object ConvertBack(object targetValue, Type targetType, object parameter, CultureInfo culture)
        {
            if (this.TargetToSource == null)
            {
                throw new NotImplementedException();
            }

            // Unlike Convert, there is no null handling here, so a null target value passes only
            // when TTarget is a reference or nullable type.
            var args = new ConverterArgs<TTarget>((TTarget)targetValue, targetType, parameter, culture);
            return this.TargetToSource.Invoke(args);
        }
    }
}

/// <summary>
/// Holds the inputs of one conversion call. The setters are private, so delegates can read these
/// values but not replace them.
/// </summary>
public class ConverterArgs<TValue>
{
    public ConverterArgs(TValue value, Type targetType, object parameter, CultureInfo culture)
    {
        Value = value;
        TargetType = targetType;
        Parameter = parameter;
        Culture = culture;
    }

    public TValue Value
    {
        get; private set;
    }

    public Type TargetType
    {
        get; private set;
    }

    public object Parameter
    {
        get; private set;
    }

    public CultureInfo Culture
    {
        get; private set;
    }
}
