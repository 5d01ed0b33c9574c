/*
 * Works out which Open XML border applies to each edge of a table cell, and turns borders, cell
 * spacing and widths into CSS property/value pairs. Each of the four Get*Border methods walks a
 * fixed fallback chain. It looks first at the cell's own TableCellBorders, then at the
 * TableBorders of the Table that BottomAncestorOrDefault<Table>() returns, and gives null when no
 * step finds a border. Which chain runs depends on whether the cell sits on the table's outer edge
 * and, for the side edges, whether the row is right-to-left. The ToCss* methods convert dxa
 * (twentieths of a point) to points and pct (fiftieths of a percent) to percent. They format with
 * the invariant culture, so the decimal separator is a dot whatever the current culture.
 */
using System.Collections.Generic;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public static partial class OpenXmlElementExtensions
{
    /// <summary>
    /// A first-row cell takes its own top border, falling back to the table's outer top border. Any
    /// other row treats its top edge as an inside edge: the cell's InsideHorizontalBorder, then the
    /// cell's TopBorder, then the table's InsideHorizontalBorder. The table's outer TopBorder is
    /// never used below the first row. A null properties value makes every step null, so the result
    /// is null.
    /// </summary>
    internal static BorderType? GetTopBorder(TableCellProperties? properties, bool isFirstRow)
    {
        // Horizontal borders (handle top and bottom differently)
        if(isFirstRow)
        {
            var border = properties?.TableCellBorders?.TopBorder;
            if(border is null)
            {
                // Reached only when the cell has no TopBorder of its own; table-level settings
                // apply only as the final fallback.
                border = properties?.BottomAncestorOrDefault<Table>()?.TableProperties()?.TableBorders?.TopBorder;
            }

            return border;
        }

        // Inside horizontal borders take priority over the cell's own TopBorder for rows after the
        // first.
        BorderType? insideBorder = properties?.TableCellBorders?.InsideHorizontalBorder;
        if(insideBorder is null)
        {
            insideBorder = properties?.TableCellBorders?.TopBorder;
        }

        if(insideBorder is null)
        {
            insideBorder = properties
                ?.BottomAncestorOrDefault<Table>()
                ?.TableProperties()?.TableBorders?.InsideHorizontalBorder;
        }

        return insideBorder;
    }

    /// <summary>
    /// Mirrors GetTopBorder for the bottom edge. The last row uses the cell's BottomBorder, then
    /// the table's BottomBorder. Other rows use the cell's InsideHorizontalBorder, then the cell's
    /// BottomBorder, then the table's InsideHorizontalBorder.
    /// </summary>
    internal static BorderType? GetBottomBorder(TableCellProperties? properties, bool isLastRow)
    {
        // Horizontal borders (handle top and bottom differently)
        if(isLastRow)
        {
            var border = properties?.TableCellBorders?.BottomBorder;
            if(border is null)
            {
                border = properties?.BottomAncestorOrDefault<Table>()
                    ?.TableProperties()?.TableBorders?.BottomBorder;
            }

            return border;
        }

        BorderType? insideBorder = properties?.TableCellBorders?.InsideHorizontalBorder;
        if(insideBorder is null)
        {
            insideBorder = properties?.TableCellBorders?.BottomBorder;
        }

        if(insideBorder is null)
        {
            insideBorder = properties?.BottomAncestorOrDefault<Table>()
                ?.TableProperties()?.TableBorders?.InsideHorizontalBorder;
        }

        return insideBorder;
    }

    /// <summary>
    /// Chooses among four chains from the two flags. Every chain ends at a table-level border:
    /// LeftBorder for first cells, InsideVerticalBorder for the rest. The table's StartBorder and
    /// RightBorder are never consulted here.
    /// </summary>
    internal static BorderType? GetStartBorder(
        TableCellProperties? properties,
        bool isFirstCell,
        bool idBiDi)
    {
        // Both operands are plain bools, so the non-short-circuit & gives the same result as &&.
        // This case must be tested before the isFirstCell-only case below, or right-to-left first
        // cells would fall into it.
        if(isFirstCell & idBiDi)
        {
            // For a right-to-left first cell, the cell's EndBorder is checked first. Its
            // LeftBorder comes next, and the table's LeftBorder is the last fallback.
            BorderType? startBorder = properties?.TableCellBorders?.EndBorder;
            if(startBorder is null)
            {
                startBorder = properties?.TableCellBorders?.LeftBorder;
            }

            if(startBorder is null)
            {
                startBorder = properties
                    ?.BottomAncestorOrDefault<Table>()
                    ?.TableProperties()?.TableBorders?.LeftBorder;
            }

            return startBorder;
        }

        if(isFirstCell)
        {
            BorderType? startBorder = properties?.TableCellBorders?.StartBorder;
            if(startBorder is null)
            {
                startBorder = properties?.TableCellBorders?.LeftBorder;
            }

            if(startBorder is null)
            {
                startBorder = properties?.BottomAncestorOrDefault<Table>()
                    ?.TableProperties()?.TableBorders?.LeftBorder;
            }

            return startBorder;
        }

        // Not a first cell, so the start edge is an inside edge. The cell's InsideVerticalBorder
        // wins, then EndBorder in right-to-left rows, then the cell's LeftBorder, then the table's
        // InsideVerticalBorder.
        if(idBiDi)
        {
            BorderType? insideBorder =
                properties?.TableCellBorders?.InsideVerticalBorder;
            if(insideBorder is null)
            {
                insideBorder = properties?.TableCellBorders?.EndBorder;
            }

            if(insideBorder is null)
            {
                insideBorder = properties?.TableCellBorders?.LeftBorder;
            }

            if(insideBorder is null)
            {
                insideBorder = properties?.BottomAncestorOrDefault<Table>()
                    ?.TableProperties()?.TableBorders?.InsideVerticalBorder;
            }

            return insideBorder;
        }
        else
        {
            // Left-to-right inside cells follow the same order, but check StartBorder instead of
            // EndBorder.
            BorderType? insideBorder =
                properties?.TableCellBorders?.InsideVerticalBorder;
            if(insideBorder is null)
            {
                insideBorder = properties?.TableCellBorders?.StartBorder;
            }

            if(insideBorder is null)
            {
                insideBorder = properties?.TableCellBorders?.LeftBorder;
            }

            if(insideBorder is null)
            {
                insideBorder = properties?.BottomAncestorOrDefault<Table>()
                    ?.TableProperties()?.TableBorders?.InsideVerticalBorder;
            }

            return insideBorder;
        }
    }

    /// <summary>
    /// Counterpart of GetStartBorder for the end edge. A right-to-left last cell checks the cell's
    /// StartBorder, then RightBorder, then the table's RightBorder. A left-to-right last cell
    /// checks EndBorder in place of StartBorder. Inside cells use InsideVerticalBorder, then
    /// StartBorder (right-to-left) or EndBorder (left-to-right), then RightBorder, then the table's
    /// InsideVerticalBorder.
    /// </summary>
    internal static BorderType? GetEndBorder(
        TableCellProperties? properties,
        bool isLastCell,
        bool idBiDi)
    {
        // Vertical borders (handle left and right)
        if(isLastCell & idBiDi)
        {
            BorderType? endBorder = properties?.TableCellBorders?.StartBorder;
            if(endBorder is null)
            {
                endBorder = properties?.TableCellBorders?.RightBorder;
            }

            if(endBorder is null)
            {
                endBorder = properties?.BottomAncestorOrDefault<Table>()
                    ?.TableProperties()?.TableBorders?.RightBorder;
            }

            return endBorder;
        }

        if(isLastCell)
        {
            BorderType? endBorder = properties?.TableCellBorders?.EndBorder;
            if(endBorder is null)
            {
                endBorder = properties?.TableCellBorders?.RightBorder;
            }

            if(endBorder is null)
            {
                endBorder = properties?.BottomAncestorOrDefault<Table>()
                    ?.TableProperties()?.TableBorders?.RightBorder;
            }

            return endBorder;
        }

        if(idBiDi)
        {
            BorderType? insideBorder =
                properties?.TableCellBorders?.InsideVerticalBorder;
            if(insideBorder is null)
            {
                insideBorder = properties?.TableCellBorders?.StartBorder;
            }

            if(insideBorder is null)
            {
                insideBorder = properties?.TableCellBorders?.RightBorder;
            }

            if(insideBorder is null)
            {
                insideBorder = properties?.BottomAncestorOrDefault<Table>()
                    ?.TableProperties()?.TableBorders?.InsideVerticalBorder;
            }

            return insideBorder;
        }
        else
        {
            BorderType? insideBorder =
                properties?.TableCellBorders?.InsideVerticalBorder;
            if(insideBorder is null)
            {
                insideBorder = properties?.TableCellBorders?.EndBorder;
            }

            if(insideBorder is null)
            {
                insideBorder = properties?.TableCellBorders?.RightBorder;
            }

            if(insideBorder is null)
            {
                insideBorder = properties?.BottomAncestorOrDefault<Table>()
                    ?.TableProperties()?.TableBorders?.InsideVerticalBorder;
            }

            return insideBorder;
        }
    }

    /// <summary>
    /// Lazily yields zero to four pairs in a fixed order: style, width, color, padding. Any value
    /// whose helper returns null is skipped. position is inserted verbatim into the property name,
    /// so "top" gives border-top-style and so on.
    /// </summary>
    internal static IEnumerable<KeyValuePair<string, string>> ToCssCellBorder(
        this BorderType borderType,
        string position)
    {
        var styleValue = borderType.CssBorderStyleValue();
        if(styleValue is not null)
        {
            yield return new KeyValuePair<string, string>(
                $"border-{position}-style",
                styleValue);
        }

        var sizeValue = borderType.CssBorderSizeValue();
        if(sizeValue is not null)
        {
            yield return new KeyValuePair<string, string>(
                $"border-{position}-width",
                sizeValue);
        }

        var colorValue = borderType.CssBorderColorValue();
        if(colorValue is not null)
        {
            yield return new KeyValuePair<string, string>(
                $"border-{position}-color",
                colorValue);
        }

        // The border's space value becomes padding on the same side, not part of the border
        // shorthand.
        var spaceValue = borderType.CssBorderSpaceValue();
        if(spaceValue is not null)
        {
            yield return new KeyValuePair<string, string>(
                $"padding-{position}",
                spaceValue);
        }
    }

    /// <summary>
    /// Yields one margin-{x} pair only when the width is present and the unit is dxa. Percent, auto
    /// or nil spacing yields nothing. Being an iterator, nothing is read until the result is
    /// enumerated.
    /// </summary>
    internal static IEnumerable<KeyValuePair<string, string>> ToCssMarginBefore(
        this TableWidthType begTrCellSpacing,
        string x)
    {
        var type = begTrCellSpacing.Type?.Value;
        var width = begTrCellSpacing.Width();
        if(width is null)
        {
            yield break;
        }

        if(type is not TableWidthUnitValues.Dxa)
        {
            yield break;
        }

        // dxa are twentieths of a point, so a width of 360 gives 18.00pt and 15 gives 0.75pt.
        var value = FormattableString.Invariant($"{width.Value / 20.0:0.00}pt");

        yield return new KeyValuePair<string, string>($"margin-{x}", value);
    }

    /// <summary>
    /// Produces the same four style, width, color and padding pairs as ToCssCellBorder, in the same
    /// order and with the same skipping of null values.
    /// </summary>
    internal static IEnumerable<KeyValuePair<string, string>> ToCssTableBorder(
        this BorderType borderType,
        string position)
    {
        var styleValue = borderType.CssBorderStyleValue();
        if(styleValue is not null)
        {
            yield return new KeyValuePair<string, string>(
                $"border-{position}-style",
                styleValue);
        }

        var sizeValue = borderType.CssBorderSizeValue();
        if(sizeValue is not null)
        {
            yield return new KeyValuePair<string, string>(
                $"border-{position}-width",
                sizeValue);
        }

        var colorValue = borderType.CssBorderColorValue();
        if(colorValue is not null)
        {
            yield return new KeyValuePair<string, string>(
                $"border-{position}-color",
                colorValue);
        }

        var spaceValue = borderType.CssBorderSpaceValue();
        if(spaceValue is not null)
        {
            yield return new KeyValuePair<string, string>(
                $"padding-{position}",
                spaceValue);
        }
    }

    /// <summary>
    /// Same conversion as ToCssMarginBefore, applied to end-of-row cell spacing. Only a dxa width
    /// yields a margin-{x} pair.
    /// </summary>
    internal static IEnumerable<KeyValuePair<string, string>> ToCssMarginAfter(
        this TableWidthType endTrCellSpacing,
        string x)
    {
        var type = endTrCellSpacing.Type?.Value;
        var width = endTrCellSpacing.Width();
        if(width is null)
        {
            yield break;
        }

        if(type is not TableWidthUnitValues.Dxa)
        {
            yield break;
        }

        var value = FormattableString.Invariant($"{width.Value / 20.0:0.00}pt");

        yield return new KeyValuePair<string, string>($"margin-{x}", value);
    }

    /// <summary>
    /// Variant for TableWidthDxaNilType, whose type enum is TableWidthValues rather than
    /// TableWidthUnitValues. A nil type or a missing width yields no pair.
    /// </summary>
    internal static IEnumerable<KeyValuePair<string, string>> ToCssMargin(
        this TableWidthDxaNilType begTrCellSpacing,
        string x)
    {
        var type = begTrCellSpacing.Type?.Value;
        var width = begTrCellSpacing.Width?.Value;
        if(width is null)
        {
            yield break;
        }

        if(type is not TableWidthValues.Dxa)
        {
            yield break;
        }

        // Example: a width of 108 gives 5.40pt.
        var value = FormattableString.Invariant($"{width.Value / 20.0:0.00}pt");

        yield return new KeyValuePair<string, string>($"margin-{x}", value);
    }

    /// <summary>
    /// Returns null for a missing unit, nil, auto or a missing width. The unit checks come first,
    /// so an auto unit returns null even when a width is given. Pct is converted to percent, and
    /// every other unit, such as dxa, is treated as twentieths of a point.
    /// </summary>
    internal static string? ToCssWidth(
        double? width,
        TableWidthUnitValues? unit)
    {
        if(unit is null)
        {
            return null;
        }

        if(unit.Value == TableWidthUnitValues.Nil)
        {
            return null;
        }

        if(unit.Value == TableWidthUnitValues.Auto)
        {
            return null;
        }

        if(width is null)
        {
            return null;
        }

        if(unit.Value == TableWidthUnitValues.Pct)
        {
            // Pct values are fiftieths of a percent: 5000 gives 100.00% and 2500 gives 50.00%.
            var px = width.Value / 50.0;

            return FormattableString.Invariant($"{px:0.00}%");
        }

        // Example: 1440 gives 72.00pt, one inch.
        var value = width.Value / 20.0;

        return FormattableString.Invariant($"{value:0.00}pt");
    }
}
