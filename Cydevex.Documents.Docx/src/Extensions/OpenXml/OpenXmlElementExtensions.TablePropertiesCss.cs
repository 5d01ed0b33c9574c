/*
 * Turns the properties of a Word table into CSS declarations, each returned as a name and value
 * pair. Each Css method first gets its source element through a Resolve method, then reads
 * attribute values through small accessors that return null when an element or attribute is
 * missing. Most Resolve methods read only the table's own element. Shading, borders, cell margins,
 * spacing, indentation and justification fall back to the table's named style, found by Style(),
 * or else to DefaultTableStyle. When the bidi visual flag is set, logical start and end map to
 * right and left.
 */
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.Documents.Docx.Converters;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public static partial class OpenXmlElementExtensions
{
    extension(TableProperties properties)
    {
        // Follows the table's style id to the main document's style definitions part and returns
        // the matching style. Any missing link gives null rather than an exception: no properties,
        // an empty or whitespace id, no main part, no styles part or no styles element. A style of
        // any type matches, as long as its type attribute is set.
        public Style? Style()
        {
            if (properties is null)
                return null;

            var tableStyle = properties.TableStyle;

            if (tableStyle is null)
                return null;
            if (tableStyle.Val is not { HasValue: true })
                return null;

            var id = tableStyle.Val.Value;

            if (string.IsNullOrWhiteSpace(id))
                return null;

            var root = properties.GetMainDocumentPart();
            if (root is null)
                return null;

            var part = root.StyleDefinitionsPart;
            if (part is null)
                return null;

            var styles = part.Styles;
            if (styles is null)
                return null;

            // If several styles share the id, the first one in document order wins.
            return styles.Elements<Style>()
                .Where(s => s.Type is not null)
                .Where(s => s.StyleId is { HasValue: true })
                .Where(s => s.StyleId?.Value == id)
                .FirstOrDefault();
        }
    }

    extension(TableProperties properties)
    {
        // Emits one background declaration, and only when the resolved shading has pattern, color
        // and fill all set. ShadingConverter combines the three into a single color, and
        // ColorConverter then formats it. If any of the three is missing, the sequence is empty.
        public IEnumerable<KeyValuePair<string, string>> CssShading()
        {
            var shading = properties?.ResolveShading();

            var shadingVal = shading.Shading();
            var color = shading.Color();
            var fill = shading.Fill();
            if (shadingVal is not null && color is not null && fill is not null)
            {
                var background = ColorConverter.ConvertBackground(ShadingConverter.ResolveShadingColor(shadingVal.Value, color, fill));
                yield return new("background", background);
            }       
        }
    }

    extension(TableProperties properties)
    {
        // Concatenates the declarations from CssBorderDeclarations in a fixed order: top, bottom,
        // left, right, then start and end. In a left-to-right table, start maps to left and end to
        // right; with the bidi visual flag on, they swap. A table with both a left and a start
        // border therefore yields declarations for the left side twice, with the start ones last.
        public IEnumerable<KeyValuePair<string, string>> CssTableBorders()
        {
            var borders = properties?.ResolveTableBorders();
            // ResolveBiDiVisual accepts a null receiver, and a missing bidiVisual element counts
            // as left-to-right.
            var isBiDiVisual = properties.ResolveBiDiVisual().BiDiVisual() ?? false;

            return EnumerableEx.Concat<KeyValuePair<string, string>>(
                CssBorderDeclarations(borders?.TopBorder, "top"),
                CssBorderDeclarations(borders?.BottomBorder, "bottom"),
                CssBorderDeclarations(borders?.LeftBorder, "left"),
                CssBorderDeclarations(borders?.RightBorder, "right"),
                CssBorderDeclarations(borders?.StartBorder, !isBiDiVisual ? "left" : "right"),
                CssBorderDeclarations(borders?.EndBorder, !isBiDiVisual ? "right" : "left")
            );            
        }
    }

    extension(TableProperties properties)
    {
        // Uses the same side mapping as the borders. Top and start go through ToCssMarginBefore,
        // bottom and end through ToCssMarginAfter, and left and right through ToCssMargin. Each
        // missing margin adds an empty array, so a table without default margins yields nothing.
        public IEnumerable<KeyValuePair<string, string>> CssTableCellMarginDefault()
        {
            var defaultMargin = properties?.ResolveTableCellMarginDefault();         
            var isBiDiVisual = properties.ResolveBiDiVisual().BiDiVisual() ?? false;

            return EnumerableEx.Concat<KeyValuePair<string, string>>(
                (defaultMargin?.TopMargin)?.ToCssMarginBefore("top") ?? [],
                (defaultMargin?.BottomMargin)?.ToCssMarginAfter("bottom") ?? [],
                (defaultMargin?.TableCellLeftMargin)?.ToCssMargin("left") ?? [],
                (defaultMargin?.TableCellRightMargin)?.ToCssMargin("right") ?? [],
                (defaultMargin?.StartMargin)?.ToCssMarginBefore(!isBiDiVisual ? "left" : "right") ?? [],
                (defaultMargin?.EndMargin)?.ToCssMarginAfter(!isBiDiVisual ? "right" : "left") ?? []
            );
        }
    }

    extension(TableProperties properties)
    {
        // Emits padding only when the spacing is in dxa, which is twentieths of a point; other
        // units emit nothing. For example, a width of 144 becomes 144 / 20 = 7.20pt. The invariant
        // format always writes a dot as the decimal separator.
        public IEnumerable<KeyValuePair<string, string>> CssTableCellSpacing()
        {
            var spacing = properties?.ResolveTableCellSpacing();

            var type = spacing.Type();
            var width = spacing.Width();

            if (width is null) yield break;
            if (type != TableWidthUnitValues.Dxa) yield break;

            var value = FormattableString.Invariant($"{width.Value / 20.0:0.00}pt");

            yield return new KeyValuePair<string, string>("padding", value);
        }
    }

    extension(TableProperties properties)
    {
        // Maps indentation and justification to horizontal margins. Both the width and the dxa
        // type are checked before justification is considered, so a centered table without a dxa
        // indentation emits nothing. Centering gives auto on both sides and ignores the width.
        public IEnumerable<KeyValuePair<string, string>> CssTableIndentation()
        {
            var indentation = properties?.ResolveTableIndentation();
            var isBiDiVisual = properties.ResolveBiDiVisual().BiDiVisual() ?? false;
            var type = indentation.Type();
            var width = indentation.Width();
            var justification = properties?.ResolveTableJustification().TableJustification();

            if (width is null) yield break;
            if (type != TableWidthUnitValues.Dxa) yield break;

            if (justification == TableRowAlignmentValues.Center)
            {
                yield return new KeyValuePair<string, string>("margin-left", "auto");
                yield return new KeyValuePair<string, string>("margin-right", "auto");
                yield break;
            }

            // The table sits against the right edge when it is right-justified in a left-to-right
            // table or left-justified in a bidi visual one. A null or any other justification
            // takes the left path. With width 720, Right and bidi off give margin-left auto and
            // margin-right 36.00pt. The same width with no justification gives only margin-left
            // 36.00pt.
            var direction = justification == TableRowAlignmentValues.Left && isBiDiVisual || justification == TableRowAlignmentValues.Right && !isBiDiVisual
                ? "right" : "left";
                    
            var value = FormattableString.Invariant($"{width.Value / 20.0:0.00}pt");

            if (direction == "right")
            {
                yield return new KeyValuePair<string, string>("margin-left", "auto");
                yield return new KeyValuePair<string, string>("margin-right", value);
                yield break;
            }

            yield return new KeyValuePair<string, string>("margin-left", value);
        }
    }

    extension(TableProperties properties)
    {
        // Yields no declarations. Because this is an iterator, even the lookup waits until the
        // sequence is enumerated.
        public IEnumerable<KeyValuePair<string, string>> CssTableLook()
        {
            var look = properties?.ResolveTableLook();            
            yield break;
        }
    }

    extension(TableProperties properties)
    {
        // Yields no declarations.
        public IEnumerable<KeyValuePair<string, string>> CssTableOverlap()
        {
            var overlap = properties?.ResolveTableOverlap();
            yield break;
        }
    }

    extension(TableProperties properties)
    {
        // Yields no declarations.
        public IEnumerable<KeyValuePair<string, string>> CssTablePositionProperties()
        {
            var topProperties = properties?.ResolveTablePositionProperties();
            yield break;
        }
    }

    extension(TableProperties properties)
    {
        // Yields no declarations.
        public IEnumerable<KeyValuePair<string, string>> CssTablePropertiesChange()
        {
            var propertiesChange = properties?.ResolveTablePropertiesChange();
            yield break;
        }
    }

    extension(TableProperties properties)
    {
        // Yields no declarations; the band size is read only during enumeration.
        public IEnumerable<KeyValuePair<string, string>> CssTableStyleColumnBandSize()
        {
            var columnBandSize = properties?.ResolveTableStyleColumnBandSize();
            columnBandSize.TableStyleColumnBandSize();
            yield break;
        }
    }

    extension(TableProperties properties)
    {
        // Yields no declarations; the band size is read only during enumeration.
        public IEnumerable<KeyValuePair<string, string>> CssTableStyleRowBandSize()
        {
            var rowBandSize = properties?.ResolveTableStyleRowBandSize();
            rowBandSize.TableStyleRowBandSize();
            yield break;
        }
    }

    extension(TableProperties properties)
    {
        // Reads only the table's own element; styles are never consulted for the bidi flag.
        public BiDiVisual? ResolveBiDiVisual() => properties?.BiDiVisual;
    }

    extension(TableProperties properties)
    {
        // The table's direct shading wins, then the named style's, then DefaultTableStyle's. The
        // fallback picks a style first and only then reads it. So when the table names an existing
        // style that has no shading, the default style is not tried and the result is null.
        public Shading? ResolveShading() => properties?.Shading 
            ?? (properties?.Style() ?? DefaultTableStyle(properties))?.StyleTableProperties?.Shading;
    }

    extension(TableProperties properties)
    {
        // Precedence applies to the border set as a whole. A direct borders element hides every
        // border of the style, even the sides it leaves out.
        public TableBorders? ResolveTableBorders() => properties?.TableBorders 
            ?? (properties?.Style() ?? DefaultTableStyle(properties))?.StyleTableProperties?.TableBorders;
    }

    extension(TableProperties properties)
    {
        public TableCaption? ResolveTableCaption() => properties?.TableCaption;
    }

    extension(TableProperties properties)
    {
        // A direct default margin element replaces the style's entirely; sides are not merged.
        public TableCellMarginDefault? ResolveTableCellMarginDefault() => properties?.TableCellMarginDefault 
            ?? (properties?.Style() ?? DefaultTableStyle(properties))?.StyleTableProperties?.TableCellMarginDefault;
    }

    extension(TableProperties properties)
    {
        public TableCellSpacing? ResolveTableCellSpacing() => properties?.TableCellSpacing 
            ?? (properties?.Style() ?? DefaultTableStyle(properties))?.StyleTableProperties?.TableCellSpacing;
    }

    extension(TableProperties properties)
    {
        public TableDescription? ResolveTableDescription() => properties?.TableDescription;
    }

    extension(TableProperties properties)
    {
        // Indentation and justification resolve independently, so CssTableIndentation can combine
        // a direct width with a justification taken from the style.
        public TableIndentation? ResolveTableIndentation() => properties?.TableIndentation 
            ?? (properties?.Style() ?? DefaultTableStyle(properties))?.StyleTableProperties?.TableIndentation;
    }

    extension(TableProperties properties)
    {
        public TableJustification? ResolveTableJustification() => properties?.TableJustification 
            ?? (properties?.Style() ?? DefaultTableStyle(properties))?.StyleTableProperties?.TableJustification;
    }

    extension(TableProperties properties)
    {
        public TableLayout? ResolveTableLayout() => properties?.TableLayout;
    }

    extension(TableProperties properties)
    {
        public TableLook? ResolveTableLook() => properties?.TableLook;
    }

    extension(TableProperties properties)
    {
        public TableOverlap? ResolveTableOverlap() => properties?.TableOverlap;
    }

    extension(TableProperties properties)
    {
        public TablePositionProperties? ResolveTablePositionProperties() => properties?.TablePositionProperties;
    }

    extension(TableProperties properties)
    {
        public TablePropertiesChange? ResolveTablePropertiesChange() => properties?.TablePropertiesChange;
    }

    extension(TableProperties properties)
    {
        public TableStyle? ResolveTableStyle() => properties?.TableStyle;
    }

    extension(TableProperties properties)
    {
        // Band sizes come only from the style chain; a value set on the table itself is not read.
        public TableStyleColumnBandSize? ResolveTableStyleColumnBandSize() => (properties?.Style() ?? DefaultTableStyle(properties))?.StyleTableProperties?.TableStyleColumnBandSize;
    }

    extension(TableProperties properties)
    {
        public TableStyleRowBandSize? ResolveTableStyleRowBandSize() => (properties?.Style() ?? DefaultTableStyle(properties))?.StyleTableProperties?.TableStyleRowBandSize;
    }

    extension(TableProperties properties)
    {
        public TableWidth? ResolveTableWidth() => properties?.TableWidth;
    }

    extension(TableProperties properties)
    {
        // ToCssWidth handles the units, and a width declaration is emitted only when it returns a
        // value.
        public IEnumerable<KeyValuePair<string, string>> CssTableWidth()
        {
            var tableWidth = properties?.ResolveTableWidth();
            // Nil, auto or a missing width emits nothing.
            var width = ToCssWidth(tableWidth?.Width(), tableWidth?.Type());
            if (width is not null) yield return new KeyValuePair<string, string>("width", width);
        }
    }

        /// <summary>
        /// Returns null only when the element is absent, so "not set" stays distinct from "off".
        /// The Css methods here treat null as false.
        /// </summary>
        public static bool? BiDiVisual(this BiDiVisual? e)
        {
            if (e == null) return null;
            
            // The value On, or a missing value, counts as true. Off yields false.
            return e.Val is not { HasValue: true } ? 
                true : (bool?)(e.Val.Value == OnOffOnlyValues.On);
        }

        /// <summary>
        /// Returns the caption text, or null when the element or its value is missing.
        /// </summary>
        public static string? TableCaption(this TableCaption? e) => e is { Val.HasValue: true, Val.Value: {} val } ? val : null;

        public static string? TableDescription(this TableDescription? e) => e is { Val.HasValue: true, Val.Value: {} val } ? val : null;

    extension(TableIndentation? e)
    {
        // The width is in the unit given by Type, and the Css methods use it only when that unit
        // is dxa.
        public int? Width() => e is { Width.HasValue: true, Width.Value: {} val } ? val : null;
    }

    extension(TableIndentation? e)
    {
        public TableWidthUnitValues? Type() => e is { Type.HasValue: true, Type.Value: {} val } ? val : null;
    }

        public static TableRowAlignmentValues? TableJustification(this TableJustification? e) => e is { Val.HasValue: true, Val.Value: {} val } ? val : null;

        public static TableLayoutValues? TableLayout(this TableLayout? e) => e is { Type.HasValue: true, Type.Value: {} val } ? val : null;

    extension(TableLook? e)
    {
        // Null means the element or the attribute is missing, not that the first column is off.
        public bool? FirstColumn() => e is { FirstColumn.HasValue: true, FirstColumn.Value: {} val } ? val : null;
    }
}
