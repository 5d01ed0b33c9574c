using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Cydevex.Extensions.WPF.Converters;

/// <summary>
/// 型付きのコンバータの基底クラス
/// </summary>
/// <remarks>
/// A value that is not of the expected type (null included) is not passed on; the binding gets
/// UnsetValue instead.
/// </remarks>
public abstract class ValueConverterBase<TSource, TTarget> : IValueConverter
{
    public abstract TTarget ConvertCore(TSource value, Type targetType, object? parameter, CultureInfo culture);

    public abstract TSource ConvertBackCore(TTarget value, Type targetType, object? parameter, CultureInfo culture);

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is TSource source
            ? ConvertCore(source, targetType, parameter, culture)
            : DependencyProperty.UnsetValue;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is TTarget target
            ? ConvertBackCore(target, targetType, parameter, culture)
            : DependencyProperty.UnsetValue;
    }
}
