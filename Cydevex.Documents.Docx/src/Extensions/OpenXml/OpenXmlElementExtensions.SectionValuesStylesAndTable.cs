/*
 * Reads optional attributes from Open XML Wordprocessing elements for section layout, styles,
 * symbol characters and tables, and returns them as nullable CLR values. Most accessors share one
 * pattern: the element is null-propagated, and the attribute's value is returned only when the
 * attribute exists and HasValue is true; otherwise the result is null. Column.Space and
 * LineNumberType.Distance are text attributes, so they are converted with TryParse, and text that
 * does not parse gives null. The table helpers take the first TableProperties child of a table and
 * pass it to the Resolve helpers and the caption and description formatters.
 */
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2013.Word;
using DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.Extensions;
using Cydevex.Extensions.Collections.Dictionary;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public static partial class OpenXmlElementExtensions
{
    // Columns
    public static int? Space(this Column column) =>
        column?.Space is var space && space?.HasValue == true && int.TryParse(space.Value, out int result) ? result : null;

    // DocGrid
    public static int? CharacterSpace(this DocGrid e) =>
        e?.CharacterSpace is var _v && _v?.HasValue == true ? _v.Value : null;

    /// <summary>
    /// Gives null both when the grid element is missing and when it has no linePitch attribute, so
    /// callers cannot tell these two cases apart.
    /// </summary>
    public static int? LinePitch(this DocGrid e) =>
        e?.LinePitch is var _v && _v?.HasValue == true ? _v.Value : null;


    // EndnoteProperties
    public static EndnotePosition? EndnotePosition(this EndnoteProperties e) => e?.EndnotePosition;

    /// <summary>
    /// Returns the child element itself rather than its value; the result is null when the
    /// properties element or that child is absent.
    /// </summary>
    public static NumberingFormat? NumberingFormat(this EndnoteProperties e) => e?.NumberingFormat;

    /// <summary>
    /// Like NumberingFormat, this returns the child element and not a parsed restart value.
    /// </summary>
    public static NumberingRestart? NumberingRestart(this EndnoteProperties e) => e?.NumberingRestart;

    /// <summary>
    /// Returns the child element, not a number, so callers read its value themselves.
    /// </summary>
    public static NumberingStart? NumberingStart(this EndnoteProperties e) => e?.NumberingStart;

    // FooterReference (No Attributes)
    public static bool? FooterReference(this FooterReference e) => null;

    // FootnoteColumns
    public static int? FootnoteColumns(this FootnoteColumns e) =>
        e?.Val is var _v && _v?.HasValue == true ? _v.Value : null;


    // FootnoteProperties
    public static FootnotePosition? FootnotePosition(this FootnoteProperties e) => e?.FootnotePosition;

    /// <summary>
    /// Mirrors the endnote overload; C# picks the overload from the receiver's static type.
    /// </summary>
    public static NumberingFormat? NumberingFormat(this FootnoteProperties e) => e?.NumberingFormat;

    /// <summary>
    /// Returns the child element, or null when it or the properties element is absent.
    /// </summary>
    public static NumberingRestart? NumberingRestart(this FootnoteProperties e) => e?.NumberingRestart;

    /// <summary>
    /// Returns the child element, not a parsed start number.
    /// </summary>
    public static NumberingStart? NumberingStart(this FootnoteProperties e) => e?.NumberingStart;

    // FormProtection
    public static bool? FormProtection(this FormProtection e) =>
        e?.Val is var _v && _v?.HasValue == true ? _v.Value : null;

    // GutterOnRight
    public static bool? GutterOnRight(this GutterOnRight e) =>
        e?.Val is var _v && _v?.HasValue == true ? _v.Value : null;

    // HeaderReference (No Attributes)
    public static bool? HeaderReference(this HeaderReference e) => null;

    // LineNumberType
    public static short? CountBy(this LineNumberType e) =>
        e?.CountBy is var _v && _v?.HasValue == true ? _v.Value : null;

    /// <summary>
    /// double.TryParse uses the current culture here; for example "720" yields 720, but text with a
    /// unit suffix such as "0.5in" fails to parse and yields null.
    /// </summary>
    public static double? Distance(this LineNumberType e) =>
        e?.Distance is var _v && _v?.HasValue == true && double.TryParse(_v.Value, out double distance) ? distance : null;

    /// <summary>
    /// Null when the restart attribute is absent, so callers choose their own default.
    /// </summary>
    public static LineNumberRestartValues? Restart(this LineNumberType e) =>
        e?.Restart is var _v && _v?.HasValue == true ? _v.Value : null;

    /// <summary>
    /// Uses the same null-when-absent rule as CountBy.
    /// </summary>
    public static short? Start(this LineNumberType e) =>
        e?.Start is var _v && _v?.HasValue == true ? _v.Value : null;

    // NoEndnote
    public static bool? NoEndnote(this NoEndnote e) =>
        e is null ? null : e.Val is { HasValue: true } _v ? _v.Value : true;

    // PageBorders
    public static PageBorderDisplayValues? Display(this PageBorders e) =>
        e?.Display is var _v && _v?.HasValue == true ? _v.Value : null;

    /// <summary>
    /// The method is named after the element but reads its OffsetFrom attribute.
    /// </summary>
    public static PageBorderOffsetValues? PageBorders(this PageBorders e) =>
        e?.OffsetFrom is var _v && _v?.HasValue == true ? _v.Value : null;

    public static PageBorderZOrderValues? ZOrder(this PageBorders e) =>
        e?.ZOrder is var _v && _v?.HasValue == true ? _v.Value : null;

    // PageMargin
    public static uint? Left(this PageMargin e) =>
        e?.Left is var _v && _v?.HasValue == true ? _v.Value : null;

    /// <summary>
    /// Left and Right come back as uint, while Top and Bottom come back as int, following the
    /// accessor types used in each expression.
    /// </summary>
    public static uint? Right(this PageMargin e) =>
        e?.Right is var _v && _v?.HasValue == true ? _v.Value : null;

    /// <summary>
    /// Unlike Left and Right, the result is signed and may be negative.
    /// </summary>
    public static int? Top(this PageMargin e) =>
        e?.Top is var _v && _v?.HasValue == true ? _v.Value : null;

    /// <summary>
    /// Also signed, following the same accessor type as Top.
    /// </summary>
    public static int? Bottom(this PageMargin e) =>
        e?.Bottom is var _v && _v?.HasValue == true ? _v.Value : null;

    // PageNumberType
    public static ChapterSeparatorValues? ChapterSeparator(this PageNumberType e) =>
        e?.ChapterSeparator is var _v && _v?.HasValue == true ? _v.Value : null;

    /// <summary>
    /// Returned as a byte exactly as stored; no range check is made.
    /// </summary>
    public static byte? ChapterStyle(this PageNumberType e) =>
        e?.ChapterStyle is var _v && _v?.HasValue == true ? _v.Value : null;

    /// <summary>
    /// Null means no format attribute, not a default format.
    /// </summary>
    public static NumberFormatValues? Format(this PageNumberType e) =>
        e?.Format is var _v && _v?.HasValue == true ? _v.Value : null;

    /// <summary>
    /// Null means no explicit start number is set.
    /// </summary>
    public static int? Start(this PageNumberType e) =>
        e?.Start is var _v && _v?.HasValue == true ? _v.Value : null;

    // PageSize
    public static ushort? Code(this PageSize e) =>
        e?.Code is var _v && _v?.HasValue == true ? _v.Value : null;

    /// <summary>
    /// Height and Width are returned raw and are not converted to any unit.
    /// </summary>
    public static uint? Height(this PageSize e) =>
        e?.Height is var _v && _v?.HasValue == true ? _v.Value : null;

    /// <summary>
    /// Null when the orient attribute is absent; no default orientation is assumed.
    /// </summary>
    public static PageOrientationValues? Orient(this PageSize e) =>
        e?.Orient is var _v && _v?.HasValue == true ? _v.Value : null;

    /// <summary>
    /// Returned raw, in the same units as Height.
    /// </summary>
    public static uint? Width(this PageSize e) =>
        e?.Width is var _v && _v?.HasValue == true ? _v.Value : null;

    // PaperSource
    public static ushort? First(this PaperSource e) =>
        e?.First is var _v && _v?.HasValue == true ? _v.Value : null;

    /// <summary>
    /// Null when the attribute is absent, independent of First.
    /// </summary>
    public static ushort? Other(this PaperSource e) =>
        e?.Other is var _v && _v?.HasValue == true ? _v.Value : null;

    // PrinterSettingsReference (No Attributes)
    public static bool? PrinterSettingsReference(this PrinterSettingsReference e) => null;

    // SectionPropertiesChange (No Attributes)
    public static bool? SectionPropertiesChange(this SectionPropertiesChange e) => null;

    // SectionType
    public static SectionMarkValues? SectionType(this SectionType e) =>
        e?.Val is var _v && _v?.HasValue == true ? _v.Value : null;

    // TextDirection
    public static TextDirectionValues? TextDirection(this TextDirection e) =>
        e?.Val is var _v && _v?.HasValue == true ? _v.Value : null;

    // TitlePage
    public static bool? TitlePage(this TitlePage e) =>
        e?.Val is var _v && _v?.HasValue == true ? _v.Value : null;

    // VerticalTextAlignmentOnPage
    public static VerticalJustificationValues? VerticalTextAlignmentOnPage(this VerticalTextAlignmentOnPage e) =>
        e?.Val is var _v && _v?.HasValue == true ? _v.Value : null;

    /// <summary>
    /// Null when the style, its StyleId attribute or that attribute's value is null.
    /// </summary>
    public static string? StyleId(this Style s) => s?.StyleId?.Value is { } styleId ? styleId : null;

    /// <summary>
    /// Null when the style is null or the attribute has no value; the default is not taken to be
    /// false.
    /// </summary>
    public static bool? Default(this Style style) =>
        style?.Default is var _default && _default?.HasValue is true ? _default.Value : null;

    /// <summary>
    /// Gives a paragraph-style outline level clamped to the range 0..9, or null when no level can
    /// be read.
    /// </summary>
    public static int? OutlineLevel(this Style s)
    {
        // A null style gives null, so chained calls such as IsOutline do not fail on a missing
        // level.
        if (s is null)
            return null;

        // Missing paragraph properties, a missing OutlineLevel element or a missing Val all leave
        // val null here.
        Int32Value val = s.StyleParagraphProperties?.OutlineLevel?.Val;
        // Empty or blank level text is treated as no level.
        if (string.IsNullOrWhiteSpace(val))
            return null;
        // Text that does not parse gives null rather than a default level.
        if (int.TryParse(val, out int result))
        {
            // Clamping keeps results within 0..9; for example, 12 becomes 9, which IsOutline
            // treats as body text, and -3 becomes 0.
            if (result < 0)
                result = 0;
            else if (result > 9)
                result = 9;

            return result;
        }

        return null;
    }

    /// <summary>
    /// Any style whose outline level parses to 0..8 counts as an outline, including level 0; level 9
    /// marks body text. The style itself must not be null here, since OutlineLevel is called as an
    /// extension on it.
    /// </summary>
    public static bool IsOutline(this Style s) => s.OutlineLevel() is int level && level < 9;

    // 1. Method to get the symbol character as an HTML hex entity (e.g., "&#xF020;")
    public static string? Char(this SymbolChar symbolChar) =>
        symbolChar?.Char is { HasValue: true } c ? c.Value is { } charVal ? "&#x" + charVal + ";" : null : null;

    // 2. Method to get the raw font name (e.g., "Wingdings")
    public static string? Font(this SymbolChar symbolChar) =>
        symbolChar?.Font is { HasValue: true } f ? f.Value is { } fontVal ? fontVal : null : null;

    // 3. CSS Extension: Returns a CSS property/value pair
    public static KeyValuePair<string, string>? CssFont(this SymbolChar symbolChar) =>
        symbolChar.Font() is { } fontName
            ? new KeyValuePair<string, string>("font-family", fontName.Pipe(x => $"{x}"))
            : null;

    /// <summary>
    /// Builds a new dictionary from the pairs that GetCss yields, added in enumeration order
    /// through AddIfMissing, and returns it typed as read-only.
    /// </summary>
    public static IReadOnlyDictionary<string, string> GenerateCss(this Table run)
    {
        Dictionary<string, string> items = [];
        foreach (KeyValuePair<string, string> kvp in GetCss(run))
        {
            // AddIfMissing adds each pair; it is used in place of Dictionary.Add for every pair.
            items.AddIfMissing(kvp);
        }

        return items;
    }

    /// <summary>
    /// Takes only the first TableProperties child; the result is null when the table has none.
    /// </summary>
    public static TableProperties? TableProperties(this Table table) =>
        table.Elements<TableProperties>().FirstOrDefault();

    /// <summary>
    /// Caption and Description pass a possibly null TableProperties on to their Resolve helpers.
    /// </summary>
    public static string Caption(this Table table) => TableCaption(ResolveTableCaption(table.TableProperties()));

    public static string Description(this Table table) =>
        TableDescription(ResolveTableDescription(table.TableProperties()));

    /// <summary>
    /// Converts the table's left indentation from twips to inches; a missing properties element,
    /// indentation or width all give 0.
    /// </summary>
    public static double AbsoluteLeftInInches(this Table table)
    {
        TableProperties? properties = table.TableProperties();
        TableIndentation? tableIndentation = properties == null ? null : ResolveTableIndentation(properties);
        // 1440 twips make one inch, so for example a width of 720 gives 0.5 and a width of 2160
        // gives 1.5.
        return tableIndentation == null ? 0 : (tableIndentation.Width() ?? 0) / 1440.0;
    }
}
