/*
 * Turns Word table and table-cell properties into CSS declarations, given as name/value pairs.
 * GenerateCss reads a cell's TableCellProperties and joins, in a fixed order, the output of one
 * Css* method per property. Each Css* method takes its element through a Resolve* method, turns
 * that element into a nullable value with an element-level accessor, and yields declarations only
 * when the value is set. Border output also needs the cell's position, which the IsFirst/IsLast
 * methods find by walking up to the enclosing row and table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.Documents.Docx.Converters;
using static Cydevex.Documents.Docx.Extensions.OpenXml.OpenXmlElementExtensions;
using VerticalMerge = DocumentFormat.OpenXml.Wordprocessing.VerticalMerge;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public static partial class OpenXmlElementExtensions
{
    /// <summary>
    /// Joins the table's shading, border, indentation and width declarations in that order, all
    /// read from the properties that TableProperties returns for the table.
    /// </summary>
    private static IEnumerable<KeyValuePair<string, string>> GetCss(this Table? table)
    {
        var tableProperties = TableProperties(table);

        return new[]
        {
            CssShading(tableProperties),
            CssTableBorders(tableProperties),
            CssTableIndentation(tableProperties),
            CssTableWidth(tableProperties)
        }.Concat();
    }

    /// <summary>
    /// Compares by reference the row holding the cell with the table's first direct TableRow child.
    /// Elements only looks at direct children, so a row that is not a direct child of the table
    /// never counts as first.
    /// </summary>
    public static bool IsFirstRow(this TableCell tableCell)
    {
        var tableRow = BottomAncestor<TableRow>(tableCell);
        var table = BottomAncestor<Table>(tableRow);

        return table.Elements<TableRow>().FirstOrDefault() == tableRow;
    }

    /// <summary>
    /// Mirrors IsFirstRow against the last direct TableRow child; in a one-row table both methods
    /// return true for the same cell.
    /// </summary>
    public static bool IsLastRow(this TableCell tableCell)
    {
        var tableRow = BottomAncestor<TableRow>(tableCell);
        var table = BottomAncestor<Table>(tableRow);

        return table.Elements<TableRow>().LastOrDefault() == tableRow;
    }

    /// <summary>
    /// Only direct TableCell children of the row are counted, so a cell wrapped in another element
    /// is never first.
    /// </summary>
    public static bool IsFirstCellInRow(this TableCell tableCell)
    {
        var tableRow = BottomAncestor<TableRow>(tableCell);

        return tableRow.Elements<TableCell>().FirstOrDefault() == tableCell;
    }

    public static bool IsLastCellInRow(this TableCell tableCell)
    {
        var tableRow = BottomAncestor<TableRow>(tableCell);

        return tableRow.Elements<TableCell>().LastOrDefault() == tableCell;
    }

    /// <summary>
    /// Each position flag below walks the ancestors again, so every cell costs four extra ancestor
    /// lookups and scans of its row and table.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> GenerateCss(this TableCell? tableCell)
    {
        var tableCellProperties = tableCell.TableCellProperties;

        return new[]
        {
            CssCellDeletion(tableCellProperties),
            CssHideMark(tableCellProperties),
            CssNoWrap(tableCellProperties),
            CssShading(tableCellProperties),
            CssTableCellBorder(tableCellProperties, tableCell.IsFirstRow(), tableCell.IsLastRow(),
                tableCell.IsFirstCellInRow(), tableCell.IsLastCellInRow()),
            CssTableCellFitText(tableCellProperties),
            CssTableCellMargin(tableCellProperties),
            CssTableCellVerticalAlignment(tableCellProperties),
            CssTableCellWidth(tableCellProperties)
        }.Concat();
    }

    /// <summary>
    /// Gives null when the cell has no gridSpan element or the element has no value.
    /// </summary>
    public static int? GridSpan(this TableCell? tableCell)
    {
        return tableCell.TableCellProperties.ResolveGridSpan().GridSpan();
    }

    /// <summary>
    /// True only when the merge value resolves to Restart; an hMerge marked Continue and a missing
    /// hMerge both give false.
    /// </summary>
    public static bool HorizontalMerge(this TableCell tableCell)
    {
        return tableCell.TableCellProperties.ResolveHorizontalMerge().HorizontalMerge() ==
               MergedCellValues.Restart;
    }

    /// <summary>
    /// A vMerge with no val attribute resolves to null in the element accessor below, so such a
    /// cell also gives false here.
    /// </summary>
    public static bool VerticalMerge(this TableCell tableCell)
    {
        return tableCell.TableCellProperties.ResolveVerticalMerge().VerticalMerge() ==
               MergedCellValues.Restart;
    }

    /*************************************************************
     * TableCellProperties
     *************************************************************/

    public static IEnumerable<KeyValuePair<string, string>> CssCellDeletion(
        this TableCellProperties? properties)
    {
        // Presence of a deletion mark alone hides the cell; the mark's attributes are not read.
        var cellDeletion = properties?.ResolveCellDeletion().CellDeletion();

        if (cellDeletion is true) yield return new KeyValuePair<string, string>("display", "none");
    }

    public static IEnumerable<KeyValuePair<string, string>> CssCellInsertion(
        this TableCellProperties? properties)
    {
        properties?.ResolveCellInsertion().CellInsertion();

        return Enumerable.Empty<KeyValuePair<string, string>>();
    }

    public static IEnumerable<KeyValuePair<string, string>> CssCellMerge(
        this TableCellProperties? properties)
    {
        return Enumerable.Empty<KeyValuePair<string, string>>();
    }

    public static IEnumerable<KeyValuePair<string, string>> CssConditionalFormatStyle(
        this TableCellProperties? properties)
    {
        properties?.ResolveConditionalFormatStyle().ConditionalFormatStyle();

        return Enumerable.Empty<KeyValuePair<string, string>>();
    }

    public static IEnumerable<KeyValuePair<string, string>> CssHideMark(
        this TableCellProperties? properties)
    {
        // Yields only when the value is true, so an explicit "off" value and an absent element
        // produce nothing.
        var hideMark = properties?.ResolveHideMark().HideMark();

        if (hideMark is true) yield return new KeyValuePair<string, string>("height", "auto");
    }

    public static IEnumerable<KeyValuePair<string, string>> CssNoWrap(
        this TableCellProperties? properties)
    {
        // "pre" keeps text on one line but also keeps runs of whitespace as written.
        var noWrap = properties?.ResolveNoWrap().NoWrap();

        if (noWrap is true) yield return new KeyValuePair<string, string>("white-space", "pre");
    }

    public static IEnumerable<KeyValuePair<string, string>> CssShading(
        this TableCellProperties? properties)
    {
        // Pattern, color and fill are read from the same shading element; if any one of them is
        // missing, no background is emitted.
        var shading = properties?.ResolveShading();
        var pattern = Shading(shading);
        var color = Color(shading);
        var fill = Fill(shading);

        if (pattern is not null && color is not null && fill is not null)
        {
            var background =
                ColorConverter.ConvertBackground(ShadingConverter.ResolveShadingColor(pattern.Value,
                    color,
                    fill));

            yield return new KeyValuePair<string, string>("background", background);
        }
    }

    public static IEnumerable<KeyValuePair<string, string>> CssTableCellBorder(
        this TableCellProperties? properties,
        bool isFirstRow,
        bool isLastRow,
        bool isFirstCell,
        bool isLastCell)
    {
        // Always false here, so the vertical border helpers take the left-to-right borders.
        var ignoreBetweenPage = false;

        // Start and end borders are written as the CSS left and right sides, in the order top,
        // bottom, left, right.
        return new[]
        {
            CssBorderDeclarations(GetTopBorder(properties, isFirstRow), "top"),
            CssBorderDeclarations(GetBottomBorder(properties, isLastRow), "bottom"),
            CssBorderDeclarations(GetStartBorder(properties, isFirstCell, ignoreBetweenPage), "left"),
            CssBorderDeclarations(GetEndBorder(properties, isLastCell, ignoreBetweenPage), "right")
        }.Concat();
    }

    public static IEnumerable<KeyValuePair<string, string>> CssTableCellFitText(
        this TableCellProperties? properties)
    {
        // Present or "on" fit-text emits the declaration; "off" emits nothing.
        var tableCellFitText = properties?.ResolveTableCellFitText().TableCellFitText();

        if (tableCellFitText is true) yield return new KeyValuePair<string, string>("text-justify", "auto");
    }

    public static IEnumerable<KeyValuePair<string, string>> CssTableCellMargin(
        this TableCellProperties? properties)
    {
        var tableCellMargin = properties?.ResolveTableCellMargin();
        // Held false, so start margins are sent to the left side and end margins to the right.
        // When both a left and a start margin are set, both produce declarations for the left
        // side, and the later one comes second in the output.
        var reverseDirection = false;

        // The collection expression stands in for an empty sequence when the margin element or a
        // single side is missing, so the join never sees null.
        return new[]
        {
            (tableCellMargin?.TopMargin)?.ToCssMarginBefore("top") ?? [],
            (tableCellMargin?.BottomMargin)?.ToCssMarginAfter("bottom") ?? [],
            (tableCellMargin?.LeftMargin)?.ToCssMarginBefore("left") ?? [],
            (tableCellMargin?.RightMargin)?.ToCssMarginAfter("right") ?? [],
            (tableCellMargin?.StartMargin)?.ToCssMarginBefore(reverseDirection is false ? "left" : "right") ?? [],
            (tableCellMargin?.EndMargin)?.ToCssMarginAfter(reverseDirection is false ? "right" : "left") ?? []
        }.Concat();
    }

    public static IEnumerable<KeyValuePair<string, string>> CssTableCellPropertiesChange(
        this TableCellProperties? properties)
    {
        return Enumerable.Empty<KeyValuePair<string, string>>();
    }

    public static IEnumerable<KeyValuePair<string, string>> CssTableCellVerticalAlignment(
        this TableCellProperties? properties)
    {
        // Word's "center" maps to CSS "middle"; any value other than top, center or bottom yields
        // nothing.
        var alignment = properties?.ResolveTableCellVerticalAlignment().TableCellVerticalAlignment();

        if (alignment is not null)
        {
            if (alignment == TableVerticalAlignmentValues.Top)
                yield return new KeyValuePair<string, string>("vertical-align", "top");
            else if (alignment == TableVerticalAlignmentValues.Center)
                yield return new KeyValuePair<string, string>("vertical-align", "middle");
            else if (alignment == TableVerticalAlignmentValues.Bottom)
                yield return new KeyValuePair<string, string>("vertical-align", "bottom");
        }
    }

    public static IEnumerable<KeyValuePair<string, string>> CssTableCellWidth(
        this TableCellProperties? properties)
    {
        var tableCellWidth = properties?.ResolveTableCellWidth();
        // Nil and percentage widths produce no declaration, and auto produces width:auto. Every
        // other type, including a missing one, is read as twentieths of a point.
        var type = Type(tableCellWidth);

        if (type == TableWidthUnitValues.Nil) yield break;
        if (type == TableWidthUnitValues.Pct) yield break;

        if (type == TableWidthUnitValues.Auto)
        {
            yield return new KeyValuePair<string, string>("width", "auto");
            yield break;
        }

        var width = Width(tableCellWidth);
        if (width is null) yield break;

        // Twentieths of a point become points, e.g. 2880 / 20.0 gives "144.00pt"; invariant
        // formatting keeps the decimal separator a dot in every culture.
        var pt = FormattableString.Invariant($"{width.Value / 20.0:0.00}pt");
        yield return new KeyValuePair<string, string>("width", pt);
    }

    public static CellDeletion? ResolveCellDeletion(this TableCellProperties? properties)
    {
        // Only the first direct CellDeletion child is used; later duplicates are ignored.
        return properties?.Elements<CellDeletion>().FirstOrDefault();
    }

    public static CellInsertion? ResolveCellInsertion(this TableCellProperties? properties)
    {
        return properties?.Elements<CellInsertion>().FirstOrDefault();
    }

    public static ConditionalFormatStyle? ResolveConditionalFormatStyle(
        this TableCellProperties? properties)
    {
        // Like the other Resolve* accessors here, this gives null for null properties and
        // otherwise returns the typed child property as it stands.
        return properties?.ConditionalFormatStyle;
    }

    public static GridSpan? ResolveGridSpan(this TableCellProperties? properties)
    {
        return properties?.GridSpan;
    }

    public static HideMark? ResolveHideMark(this TableCellProperties? properties)
    {
        return properties?.HideMark;
    }

    public static HorizontalMerge? ResolveHorizontalMerge(this TableCellProperties? properties)
    {
        return properties?.HorizontalMerge;
    }

    public static NoWrap? ResolveNoWrap(this TableCellProperties? properties)
    {
        return properties?.NoWrap;
    }

    public static Shading? ResolveShading(this TableCellProperties? properties)
    {
        return properties?.Shading;
    }

    public static TableCellBorders? ResolveTableCellBorder(this TableCellProperties? properties)
    {
        return properties?.TableCellBorders;
    }

    public static TableCellFitText? ResolveTableCellFitText(this TableCellProperties? properties)
    {
        return properties?.TableCellFitText;
    }

    public static TableCellMargin? ResolveTableCellMargin(this TableCellProperties? properties)
    {
        return properties?.TableCellMargin;
    }

    public static TableCellVerticalAlignment? ResolveTableCellVerticalAlignment(
        this TableCellProperties? properties)
    {
        return properties?.TableCellVerticalAlignment;
    }

    public static TableCellWidth? ResolveTableCellWidth(this TableCellProperties? properties)
    {
        return properties?.TableCellWidth;
    }

    public static TextDirection? ResolveTextDirection(this TableCellProperties? properties)
    {
        return properties?.TextDirection;
    }

    public static VerticalMerge? ResolveVerticalMerge(this TableCellProperties? properties)
    {
        return properties?.VerticalMerge;
    }

    /**********************************************************
     * Elements
     **********************************************************/

    public static bool? CellDeletion(this CellDeletion? e)
    {
        // Presence-only flags give true when the element exists and null when it does not, never
        // false.
        return e is null ? null : true;
    }

    public static bool? CellInsertion(this CellInsertion? e)
    {
        return e is null ? null : true;
    }

    public static bool? CellMerge(this CellMerge? e)
    {
        return e is null ? null : true;
    }

    public static int? GridSpan(this GridSpan? e)
    {
        // Null when the element or its val attribute is missing, or when the val has no parsed
        // value.
        return e?.Val?.HasValue is true ? e.Val.Value : null;
    }

    public static bool? HideMark(this HideMark? e)
    {
        // An element with no val counts as on, following the on/off default. An explicit val gives
        // true only for On, so a val of "off" gives false.
        return e is null ? null : e.Val?.HasValue is true ? e.Val.Value == OnOffOnlyValues.On : true;
    }

    public static MergedCellValues? HorizontalMerge(this HorizontalMerge? e)
    {
        // A missing val attribute gives null. A val that is present but has no parsed value is
        // treated as Restart.
        if (e?.Val is null) return null;

        return e.Val.HasValue ? e.Val.Value : MergedCellValues.Restart;
    }

    public static bool? NoWrap(this NoWrap? e)
    {
        // Same on/off rule as HideMark: no val means true, and an explicit value gives true only
        // for On.
        return e is null ? null : e.Val?.HasValue is true ? e.Val.Value == OnOffOnlyValues.On : true;
    }

    public static bool? TableCellFitText(this TableCellFitText? e)
    {
        return e is null ? null : e.Val?.HasValue is true ? e.Val.Value == OnOffOnlyValues.On : true;
    }

    public static bool? TableCellPropertiesChange(this TableCellPropertiesChange? e)
    {
        return e is null ? null : true;
    }

    public static TableVerticalAlignmentValues? TableCellVerticalAlignment(
        this TableCellVerticalAlignment? e)
    {
        // Null when the element, its val, or a parsed value is missing;
        // CssTableCellVerticalAlignment then emits nothing.
        return e?.Val?.HasValue is true ? e.Val.Value : null;
    }

    public static MergedCellValues? VerticalMerge(this VerticalMerge? e)
    {
        if (e?.Val is null) return null;

        // Same rule as HorizontalMerge: an element without val gives null, so VerticalMerge on the
        // cell returns false for it.
        return e.Val.HasValue ? e.Val.Value : MergedCellValues.Restart;
    }
}
