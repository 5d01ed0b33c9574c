/*
 * Reads table-related Open XML elements into nullable plain values and turns a table row's
 * properties into CSS declarations. Each value accessor returns null when the element or its
 * attribute is absent, so callers can tell "not set" apart from a real value. GenerateCss pulls
 * pairs lazily from GetCss, which chains the deleted, hidden and row-height sequences in that
 * order, and gathers them into a dictionary through AddIfMissing. The Resolve methods locate the
 * first child element of a given type under TableRowProperties and feed the Css methods.
 */
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.Extensions.Collections.Dictionary;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

public static partial class OpenXmlElementExtensions
{
    #region Properties - TableLook

    /// <summary>
    /// Each TableLook accessor follows one pattern: a null element or an unset attribute gives
    /// null, and only an explicitly set attribute gives its boolean.
    /// </summary>
    public static bool? FirstRow(this TableLook e) => e?.FirstRow?.HasValue == true ? e.FirstRow.Value : null;
    public static bool? LastColumn(this TableLook e) => e?.LastColumn?.HasValue == true ? e.LastColumn.Value : null;
    public static bool? LastRow(this TableLook e) => e?.LastRow?.HasValue == true ? e.LastRow.Value : null;
    public static bool? NoHorizontalBand(this TableLook e) => e?.NoHorizontalBand?.HasValue == true ? e.NoHorizontalBand.Value : null;
    public static bool? NoVerticalBand(this TableLook e) => e?.NoVerticalBand?.HasValue == true ? e.NoVerticalBand.Value : null;

    #endregion

    #region Properties - TableOverlap

    /// <summary>
    /// Gives true only when the value is Overlap, false for any other value that is set, and null
    /// when the element or its Val is missing.
    /// </summary>
    public static bool? TableOverlap(this TableOverlap e) => e?.Val?.HasValue == true ? e.Val.Value == TableOverlapValues.Overlap : null;

    #endregion

    #region Properties - TablePositionProperties

    /// <summary>
    /// The from-text distances and positions are passed through unchanged from the attributes, with
    /// no unit conversion here.
    /// </summary>
    public static short? BottomFromText(this TablePositionProperties e) => e?.BottomFromText?.HasValue == true ? e.BottomFromText.Value : null;
    public static short? TopFromText(this TablePositionProperties e) => e?.TopFromText?.HasValue == true ? e.TopFromText.Value : null;
    public static short? LeftFromText(this TablePositionProperties e) => e?.LeftFromText?.HasValue == true ? e.LeftFromText.Value : null;
    public static short? RightFromText(this TablePositionProperties e) => e?.RightFromText?.HasValue == true ? e.RightFromText.Value : null;
    public static HorizontalAnchorValues? HorizontalAnchor(this TablePositionProperties e) => e?.HorizontalAnchor?.HasValue == true ? e.HorizontalAnchor.Value : null;
    public static VerticalAnchorValues? VerticalAnchor(this TablePositionProperties e) => e?.VerticalAnchor?.HasValue == true ? e.VerticalAnchor.Value : null;
    public static int? TablePositionX(this TablePositionProperties e) => e?.TablePositionX?.HasValue == true ? e.TablePositionX.Value : null;
    public static int? TablePositionY(this TablePositionProperties e) => e?.TablePositionY?.HasValue == true ? e.TablePositionY.Value : null;
    public static HorizontalAlignmentValues? TablePositionXAlignment(this TablePositionProperties e) => e?.TablePositionXAlignment?.HasValue == true ? e.TablePositionXAlignment.Value : null;
    public static VerticalAlignmentValues? TablePositionYAlignment(this TablePositionProperties e) => e?.TablePositionYAlignment?.HasValue == true ? e.TablePositionYAlignment.Value : null;

    #endregion

    #region Properties - PreviousTableProperties

    /// <summary>
    /// Yields the previous-properties child of a change record, or null when the change element
    /// itself is null.
    /// </summary>
    public static PreviousTableProperties TablePropertiesChange(this TablePropertiesChange e) => e?.PreviousTableProperties;

    #endregion

    #region Properties - TableStyle

    public static string Id(this TableStyle e) => e?.Val?.HasValue == true ? e.Val.Value ?? null : null;

    #endregion

    #region Properties - TableStyleColumnBandSize
    /// <summary>
    /// Band sizes come straight from Val; a missing element and a missing Val both give null rather
    /// than zero.
    /// </summary>
    public static int? TableStyleColumnBandSize(this TableStyleColumnBandSize e) => e?.Val?.HasValue == true ? e.Val.Value : null;

    #endregion

    #region Properties - TableStyleRowBandSize
    public static int? TableStyleRowBandSize(this TableStyleRowBandSize e) => e?.Val?.HasValue == true ? e.Val.Value : null;

    #endregion

    #region Properties - TableWidthType

    /// <summary>
    /// The width here is stored as text and parsed with double.TryParse under the current culture;
    /// text such as "5000" gives 5000, while text that does not parse gives null, just as a missing
    /// attribute does.
    /// </summary>
    public static double? Width(this TableWidthType e) => e?.Width?.HasValue == true ? double.TryParse(e.Width.Value, out var value) ? value : (double?)null : null;
    public static TableWidthUnitValues? Type(this TableWidthType e) => e?.Type?.HasValue == true ? e.Type.Value : null;

    #endregion

    #region Properties - TableWidthDxaNilType

    /// <summary>
    /// Unlike the TableWidthType overload, this width is already numeric and is widened to double
    /// without any parsing.
    /// </summary>
    public static double? Width(this TableWidthDxaNilType e) => e?.Width?.HasValue == true ? e.Width.Value : null;
    public static TableWidthValues? Type(this TableWidthDxaNilType e) => e?.Type?.HasValue == true ? e.Type.Value : null;

    #endregion

    #region CSS

    /// <summary>
    /// Builds the CSS map for one row; a key is added only through AddIfMissing, so key clashes
    /// between the chained sequences are settled there.
    /// </summary>
    public static IReadOnlyDictionary<string, string> GenerateCss(this TableRow run)
    {
        var dictionary = new Dictionary<string, string>();

        // Enumerating here is what runs the lazy iterator methods, since none of their bodies
        // execute until the pairs are pulled.
        foreach (var item in run.GetCss())
        {
            dictionary.AddIfMissing(item);
        }
        return dictionary;
    }

    private static IEnumerable<KeyValuePair<string, string>> GetCss(this TableRow table)
    {
        // TableRowProperties can be null for a row without properties; each Css method receives it
        // as is and guards with ?. before resolving children.
        var properties = table.TableRowProperties;

        // Deleted and hidden rows can both yield a "display" key, and row height comes last, so
        // the chaining order decides which pair reaches the dictionary first.
        return properties.CssDeleted()
                         .Concat(properties.CssHidden())
                         .Concat(properties.CssTableRowHeight());
    }

    #endregion

    #region TableRowProperties

    public static IEnumerable<KeyValuePair<string, string>> CssCantSplit(this TableRowProperties properties)
    {
        CantSplit(properties?.ResolveCantSplit());

        yield break;
    }

    public static IEnumerable<KeyValuePair<string, string>> CssConditionalFormatStyle(this TableRowProperties properties)
    {
        ConditionalFormatStyle(properties?.ResolveConditionalFormatStyle());

        yield break;
    }

    public static IEnumerable<KeyValuePair<string, string>> CssConflictDeletion(this TableRowProperties properties)
    {
        ConflictDeletion(properties?.ResolveConflictDeletion());

        yield break;
    }

    public static IEnumerable<KeyValuePair<string, string>> CssConflictInsertion(this TableRowProperties properties)
    {
        ConflictInsertion(properties?.ResolveConflictInsertion());

        yield break;
    }

    public static IEnumerable<KeyValuePair<string, string>> CssDeleted(this TableRowProperties properties)
    {
        // Comparing with true makes a missing or unset deletion mark count as not deleted, so no
        // pair is yielded.
        if (Deleted(properties?.ResolveDeleted()) == true)
        {
            yield return new KeyValuePair<string, string>("display", "none");
        }
    }

    public static IEnumerable<KeyValuePair<string, string>> CssDivId(this TableRowProperties properties)
    {
        DivId(properties?.ResolveDivId());

        yield break;
    }

    public static IEnumerable<KeyValuePair<string, string>> CssGridAfter(this TableRowProperties properties)
    {
        GridAfter(properties?.ResolveGridAfter());

        yield break;
    }

    public static IEnumerable<KeyValuePair<string, string>> CssGridBefore(this TableRowProperties properties)
    {
        GridBefore(properties?.ResolveGridBefore());

        yield break;
    }

    public static IEnumerable<KeyValuePair<string, string>> CssHidden(this TableRowProperties properties)
    {
        // As with CssDeleted, a null result counts as not hidden, and a hidden row maps to display
        // none.
        if (Hidden(properties?.ResolveHidden()) == true)
        {
            yield return new KeyValuePair<string, string>("display", "none");
        }
    }

    public static IEnumerable<KeyValuePair<string, string>> CssInserted(this TableRowProperties properties)
    {
        Inserted(properties?.ResolveInserted());

        yield break;
    }

    public static IEnumerable<KeyValuePair<string, string>> CssTableCellSpacing(this TableRowProperties properties)
    {
        properties?.ResolveTableCellSpacing();

        yield break;
    }

    public static IEnumerable<KeyValuePair<string, string>> CssTableHeader(this TableRowProperties properties)
    {
        TableHeader(properties?.ResolveTableHeader());

        yield break;
    }

    public static IEnumerable<KeyValuePair<string, string>> CssTableJustification(this TableRowProperties properties)
    {
        TableJustification(properties?.ResolveTableJustification());

        yield break;
    }

    public static IEnumerable<KeyValuePair<string, string>> CssTableRowHeight(this TableRowProperties properties)
    {
        // The height element is resolved once and shared by both the value and the rule lookups
        // below.
        var tableRowHeight = properties?.ResolveTableRowHeight();

        var height = TableRowHeight(tableRowHeight);
        var heightType = HeightType(tableRowHeight);

        // The height rule decides which CSS property applies: AtLeast maps to min-height, Exact
        // maps to height, and Auto emits nothing so the row sizes to its content.
        switch (heightType)
        {
            case HeightRuleValues.Auto:
                {
                    break;
                }
            case HeightRuleValues.AtLeast:
                {
                    // The type pattern only matches a present value, so a rule without a height
                    // yields no pair.
                    if (height is uint minHeight)
                    {
                        // The stored height is divided by 20 to give points; for example 360
                        // becomes 18.00pt.
                        var minHeightInPt = minHeight / 20.0;

                        // Invariant formatting keeps a dot as the decimal separator whatever the
                        // current culture, so the CSS stays valid; the value is rounded to two
                        // decimals.
                        yield return new KeyValuePair<string, string>("min-height", FormattableString.Invariant($"{minHeightInPt:0.00}pt"));
                    }
                    break;
                }
            case HeightRuleValues.Exact:
                {
                    if (height is uint exactHeight)
                    {
                        var heightInPt = exactHeight / 20.0;

                        yield return new KeyValuePair<string, string>("height", FormattableString.Invariant($"{heightInPt:0.00}pt"));
                    }
                    break;
                }
            // An unknown or null height rule falls here and yields nothing.
            default: break;
        }
    }

    public static IEnumerable<KeyValuePair<string, string>> CssWidthAfterTableRow(this TableRowProperties properties)
    {
        properties?.ResolveWidthAfterTableRow();

        yield break;
    }

    public static IEnumerable<KeyValuePair<string, string>> CssWidthBeforeTableRow(this TableRowProperties properties)
    {
        properties?.ResolveWidthBeforeTableRow();

        yield break;
    }

    #endregion

    #region TableRowProperties - Resolve

    /// <summary>
    /// Each Resolve method takes only the first matching direct child, so any later duplicates of
    /// the same type are ignored, and a null properties object gives null.
    /// </summary>
    public static CantSplit ResolveCantSplit(this TableRowProperties properties) => properties?.Elements<CantSplit>().FirstOrDefault();
    public static ConditionalFormatStyle ResolveConditionalFormatStyle(this TableRowProperties properties) => properties?.Elements<ConditionalFormatStyle>().FirstOrDefault();
    public static ConflictDeletion ResolveConflictDeletion(this TableRowProperties properties) => properties?.Elements<ConflictDeletion>().FirstOrDefault();
    public static ConflictInsertion ResolveConflictInsertion(this TableRowProperties properties) => properties?.Elements<ConflictInsertion>().FirstOrDefault();
    public static Deleted ResolveDeleted(this TableRowProperties properties) => properties?.Elements<Deleted>().FirstOrDefault();
    public static DivId ResolveDivId(this TableRowProperties properties) => properties?.Elements<DivId>().FirstOrDefault();
    public static GridAfter ResolveGridAfter(this TableRowProperties properties) => properties?.Elements<GridAfter>().FirstOrDefault();

    #endregion
}
