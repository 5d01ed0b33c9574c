using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Cydevex.Extensions.WPF.ListViewLayoutManager;

/// <summary>
/// 画像列を表します。
/// </summary>
public abstract class ImageGridViewColumn : GridViewColumn, IValueConverter
{
    /// <summary>
    /// 画像列を初期化します。
    /// </summary>
    protected ImageGridViewColumn() : this(Stretch.None)
    {
    }

    /// <summary>
    /// 画像列を初期化します。
    /// </summary>
    /// <param name="imageStretch">伸縮モード。</param>
    protected ImageGridViewColumn(Stretch imageStretch)
    {
        // The factory builds one Image for each cell the template renders.
        var imageFactory = new FrameworkElementFactory(typeof(Image));
        // The binding has no Path, so the converter receives the whole row item. The subclass
        // picks the image for it.
        var sourceBinding = new Binding { Converter = this, Mode = BindingMode.OneWay };
        imageFactory.SetBinding(Image.SourceProperty, sourceBinding);

        // A binding with a fixed Source gives every cell the same Stretch value passed to the
        // constructor.
        var stretchBinding = new Binding { Source = imageStretch };
        imageFactory.SetBinding(Image.StretchProperty, stretchBinding);

        var dt = new DataTemplate { VisualTree = imageFactory };
        // GridViewColumn ignores CellTemplate while DisplayMemberBinding is set. Leave
        // DisplayMemberBinding null on this column.
        CellTemplate = dt;
    }


    /// <summary>
    /// 値を指定した型に変換する処理を定義します。
    /// </summary>
    /// <param name="value">変換する値。</param>
    /// <param name="targetType">変換後の型。</param>
    /// <param name="parameter">変換に使用するパラメータな追加情報。</param>
    /// <param name="culture">変換に使用する言語、地域情報。</param>
    /// <returns>変換した値。</returns>
    object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Unlike ConverterGridViewColumn, no type check is done. The row item, possibly null, goes
        // to GetImageSource as is.
        return GetImageSource(value);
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
    /// 画像のソースを取得します。
    /// </summary>
    /// <param name="value">画像ソースの取得に使用する値。</param>
    /// <returns>画像ソース。</returns>
    protected abstract ImageSource GetImageSource(object value);
}
