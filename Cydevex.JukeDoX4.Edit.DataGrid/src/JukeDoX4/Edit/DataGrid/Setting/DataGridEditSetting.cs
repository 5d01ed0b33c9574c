/*
 * Holds the display settings for editing cells in the data grid: font, colors for the normal,
 * selected, editing, editing-selection and reading states, a tag color, and two switches. As an
 * immutable record with init-only properties, a changed setting is made as a copy with a
 * with-expression, and two settings are equal when all their property values match. The
 * constructor fills every property from the current system font and color settings or from fixed
 * colors. When System.Text.Json deserializes a setting it goes through this constructor, so values
 * missing from the JSON keep these defaults.
 */
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Media;
using Cydevex.Extensions.WPF;
using Cydevex.Extensions.WPF.JsonConverters;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Setting;

/// <summary>
/// データグリッドの編集表示設定を表すクラスです。
/// セルの表示・編集・選択状態でのフォーマットを管理します。
/// </summary>
public sealed record DataGridEditSetting
{
    /// <summary>
    /// フォントサイズを取得または設定します。
    /// </summary>
    public double FontSize { get; init; }

    /// <summary>
    /// 使用するフォントファミリを取得または設定します。
    /// string・FontFamilyの違いは関係なく、問題なく設定共有できるようにJsonConverterで対応しています。
    /// </summary>
    [JsonConverter(typeof(FontFamilyJsonConverter))]
    public FontFamily FontFamily { get; init; }

    /// <summary>
    /// フォントスタイルを取得または設定します。
    /// </summary>
    public FontStyle FontStyle { get; init; }

    /// <summary>
    /// フォントの太さを取得または設定します。
    /// </summary>
    public FontWeight FontWeight { get; init; }

    /// <summary>
    /// フォントのストレッチを取得または設定します。
    /// </summary>
    public FontStretch FontStretch { get; init; }

    /// <summary>
    /// 通常のセルの前景色を取得または設定します。
    /// </summary>
    public Color NormalCellForeground { get; init; }

    /// <summary>
    /// 通常のセルの背景色を取得または設定します。
    /// </summary>
    public Color NormalCellBackground { get; init; }

    /// <summary>
    /// 選択されたセルの前景色を取得または設定します。
    /// </summary>
    public Color SelectedCellForeground { get; init; }

    /// <summary>
    /// 選択されたセルの背景色を取得または設定します。
    /// </summary>
    public Color SelectedCellBackground { get; init; }

    /// <summary>
    /// 編集中のセルの前景色を取得または設定します。
    /// </summary>
    public Color EditingCellForeground { get; init; }

    /// <summary>
    /// 編集中のセルの背景色を取得または設定します。
    /// </summary>
    public Color EditingCellBackground { get; init; }

    /// <summary>
    /// 編集中のセルの選択部分の前景色を取得または設定します。
    /// </summary>
    public Color EditingCellSelectionForeground { get; init; }

    /// <summary>
    /// 編集中のセルの選択部分の背景色を取得または設定します。
    /// </summary>
    public Color EditingCellSelectionBackground { get; init; }

    /// <summary>
    /// 参照モードのセルの前景色を取得または設定します。
    /// </summary>
    public Color ReadingCellForeground { get; init; }

    /// <summary>
    /// 参照モードのセルの背景色を取得または設定します。
    /// </summary>
    public Color ReadingCellBackground { get; init; }

    /// <summary>
    /// タグの色を取得または設定します。
    /// </summary>
    public Color TagColor { get; init; }

    /// <summary>
    /// セルの折り返しの有無を取得または設定します。
    /// </summary>
    public bool WordWrap { get; init; }

    /// <summary>
    /// タグの選択状態自動反映の有無を取得または設定します。
    /// </summary>
    public bool AutoSelectTag { get; init; }

    /// <summary>
    /// DataGridEditSettingクラスの新しいインスタンスを初期化します。
    /// システムフォントと標準色を使用してデフォルト値で初期化されます。
    /// </summary>
    public DataGridEditSetting()
    {
        // 1. フォント関連
        // システムのメッセージフォント設定を使用して初期化
        FontSize = SystemFonts.MessageFontSize;
        // These system font values are read once here, so an existing instance keeps them even if
        // the user later changes the system font.
        FontFamily = SystemFonts.MessageFontFamily;
        FontStyle = SystemFonts.MessageFontStyle;
        // The weight comes from the menu font setting, whereas the size, family and style come
        // from the message font.
        FontWeight = SystemFonts.MenuFontWeight;
        FontStretch = FontStretches.Normal;

        // 2. 色関連
        // 通常テキストモードは、ウィンドウテキスト色とウィンドウ背景色を使用
        NormalCellForeground = SystemColors.WindowTextBrush.Color;
        // Taking the brush's Color stores a plain Color value, because the settings hold colors
        // rather than brushes.
        NormalCellBackground = SystemColors.WindowBrush.Color;

        // 選択時は、ハイライトテキスト色とハイライト色を使用
        SelectedCellForeground = SystemColors.HighlightTextColor;
        SelectedCellBackground = SystemColors.HighlightColor;

        // 編集テキストモードは、ウィンドウテキスト色とウィンドウ背景色を使用
        EditingCellForeground = SystemColors.WindowTextBrush.Color;
        // By default the editing colors match the normal colors, so an editing cell looks like a
        // normal cell until these values are changed.
        EditingCellBackground = SystemColors.WindowBrush.Color;

        // 編集テキストモードの選択は、ハイライトテキスト色とハイライト色を使用
        EditingCellSelectionForeground = SystemColors.HighlightTextColor;
        EditingCellSelectionBackground = SystemColors.HighlightColor;

        // 参照テキストモードは、黒文字と黄色背景を使用
        ReadingCellForeground = Colors.Black;
        // Unlike the other cell colors, these are fixed and do not follow the system or
        // high-contrast colors.
        ReadingCellBackground = Colors.Yellow;

        // タグは、赤を使用
        TagColor = Colors.Red;

        // 3. その他
        WordWrap = true;
        // Both switches start enabled, so a settings file that omits them still yields true after
        // deserialization.
        AutoSelectTag = true;
    }
}
