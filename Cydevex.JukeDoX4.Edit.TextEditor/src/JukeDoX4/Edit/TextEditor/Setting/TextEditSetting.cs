/*
 * Immutable record of text editor appearance and behavior settings, with defaults taken from the
 * current system fonts and colors. Changing a value means creating a new instance with `with`,
 * because every property is init-only.
 */
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Media;
using Cydevex.Extensions.WPF.JsonConverters;

namespace Cydevex.JukeDoX4.Edit.TextEditor.Setting;

public sealed record TextEditSetting
{
    public const string PropertyName = "TextEditSetting";

    /// <summary>
    /// `FontFamily` is the only property with its own System.Text.Json converter.
    /// </summary>
    [JsonConverter(typeof(FontFamilyJsonConverter))] public FontFamily FontFamily { get; init; } = SystemFonts.MessageFontFamily;
    /// <summary>
    /// Style, size and family defaults come from the system message font, while weight comes from
    /// the system menu font.
    /// </summary>
    public FontStyle FontStyle { get; init; } = SystemFonts.MessageFontStyle;
    public FontWeight FontWeight { get; init; } = SystemFonts.MenuFontWeight;
    public FontStretch FontStretch { get; init; } = FontStretches.Normal;
    public Color Foreground { get; init; } = SystemColors.WindowTextBrush.Color;
    public Color Background { get; init; } = SystemColors.WindowBrush.Color;
    public Color SelectionForeground { get; init; } = SystemColors.HighlightTextColor;
    public Color SelectionBackground { get; init; } = SystemColors.HighlightColor;
    public double FontSize { get; init; } = SystemFonts.MessageFontSize;

    /// <summary>
    /// Tag and reading colors use fixed defaults of red and yellow, not system colors.
    /// </summary>
    public Color TagColor { get; init; } = Colors.Red;

    public Color ReadingColor { get; init; } = Colors.Yellow;

    public bool WordWrap { get; init; } = true;

    public bool AutoSelectTag { get; init; } = true;
}
