using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Cydevex.Extensions.WPF.ListViewLayoutManager;

/// <summary>
/// コンバーター付きのグリッド列を表します。
/// これは抽象クラスです。
/// </summary>
public abstract class ConverterGridViewColumn : GridViewColumn, IValueConverter
{
    /// <summary>
    /// コンバーター付きのグリッド列を初期化します。
    /// </summary>
    /// <param name="bindingType">バインディングの型。</param>
    protected ConverterGridViewColumn(Type bindingType)
    {
        // A null type is refused here, so BindingType is never null after construction.
        BindingType = bindingType ?? throw new ArgumentNullException(nameof(bindingType));

        // The binding has no Path, so the converter receives the whole row item. This column is
        // its own converter and hands that item to ConvertValue.
        var binding = new Binding { Mode = BindingMode.OneWay, Converter = this };
        DisplayMemberBinding = binding;
    }

    /// <summary>
    /// バインディングの型を取得します。
    /// </summary>
    public Type BindingType { get; }

    /// <summary>
    /// 値を指定した型に変換します。
    /// </summary>
    /// <param name="value">変換された値。</param>
    /// <param name="targetType">値変換後の型。</param>
    /// <param name="parameter">値変換に使用するパラメータな追加情報。</param>
    /// <param name="culture">値変換に使用する言語、地域情報。</param>
    /// <returns>型変換された値。</returns>
    object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (BindingType == null)
        {
            throw new InvalidOperationException();
        }
        // バインディングの型と異なる値の場合はエラー扱いとします。
        if (!BindingType.IsInstanceOfType(value))
        {
            // IsInstanceOfType returns false for null, so a null row item also throws here.
            throw new InvalidOperationException();
        }

        // ConvertValue only ever receives values assignable to BindingType.
        return ConvertValue(value);
    }

    /// <summary>
    /// 逆変換はサポートされません。
    /// </summary>
    /// <param name="value">返す値。</param>
    /// <param name="targetType">返す値の型。</param>
    /// <param name="parameter">値変換に使用するパラメータな追加情報。</param>
    /// <param name="culture">値変換に使用する言語、地域情報。</param>
    /// <returns>常に例外をスローします。</returns>
    /// <exception cref="NotSupportedException">常にスローされます。</exception>
    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// 値を型変換します。
    /// </summary>
    /// <param name="value">型変換する値。</param>
    /// <returns>型変換された値。</returns>
    protected abstract object ConvertValue(object value);
}
