/*
 * Finds the effective value of single paragraph properties for a WordprocessingML paragraph. Each
 * resolver walks a fixed chain of sources and returns the first element found, or null if none has
 * it. For most properties the chain is: the paragraph's own properties, then the properties of the
 * numbering level its resolved numbering points to, then the style linked from that level, then
 * the paragraph's style or the default paragraph style, and last the document defaults.
 * ResolveNumberingProperties feeds every resolver that has numbering steps, so its own chain
 * leaves those steps out. A few resolvers read only the paragraph's own properties.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

#nullable enable

namespace Cydevex.Documents.Docx.Extensions.OpenXml;

/// <summary>
///     OpenXmlElement の拡張メソッドを定義します。
/// </summary>
public static partial class OpenXmlElementExtensions
{
    /// <summary>
    ///     KeepLines プロパティを取得します。
    /// </summary>
    public static KeepLines? ResolveKeepLines(this Paragraph p)
    {
        // This is the paragraph's direct formatting. It is null when the paragraph has no
        // properties element, and then every ?. step that starts from it gives null and the search
        // moves on to the next source.
        var pp  = p.ParagraphProperties;
        // Level() is called on the result of ResolveNumberingProperties without ?., so it gets a
        // null receiver for an unnumbered paragraph. The ?. after it keeps ppr null when no level
        // is found.
        var ppr = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;

        // Level() and Style() are chained without ?., so they take null when there is no numbering
        // or no linked style. numberingStyle can then be null, and the ?. steps in the return
        // chain allow for that.
        var numberingStyle = p.ResolveNumberingProperties()
                              .Level()
                              .Style();

        // If there is no properties element, or its Style() gives null, the default paragraph
        // style is used. This way an unstyled paragraph still inherits style-level settings.
        var existingStyle = pp
                           ?.Style() ??
                            p.DefaultParagraphStyle();

        // The document defaults are reached through the paragraph itself, so a paragraph with no
        // ParagraphProperties element still gets the defaults the document defines.
        var defaultProperty = p.GetDocumentDefaultParagraphProperties();

        // The ?? chain returns the first source that has a KeepLines element, not the first that
        // turns it on. For example, a direct KeepLines with Val false is returned and ends the
        // search even when the paragraph style sets KeepLines. Callers must read Val to get the on
        // or off state.
        return pp
               ?.KeepLines ??
               ppr
              ?.KeepLines ??
               numberingStyle
              ?.StyleParagraphProperties
               ?.KeepLines ??
               existingStyle
              ?.StyleParagraphProperties
               ?.KeepLines ??
               defaultProperty
              ?.KeepLines;
    }

    /// <summary>
    ///     KeepNext プロパティを取得します。
    /// </summary>
    public static KeepNext? ResolveKeepNext(this Paragraph p)
    {
        // This uses the same five-step order as ResolveKeepLines, in the same layout, with
        // KeepNext read at each step.
        var pp  = p.ParagraphProperties;
        var ppr = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;

        var numberingStyle = p.ResolveNumberingProperties()
                              .Level()
                              .Style();

        var existingStyle = pp
                           ?.Style() ??
                            p.DefaultParagraphStyle();

        var defaultProperty = p.GetDocumentDefaultParagraphProperties();

        // Null comes back only when none of the five sources has a KeepNext element. Callers need
        // their own fallback for that case.
        return pp
               ?.KeepNext ??
               ppr
              ?.KeepNext ??
               numberingStyle
              ?.StyleParagraphProperties
               ?.KeepNext ??
               existingStyle
              ?.StyleParagraphProperties
               ?.KeepNext ??
               defaultProperty
              ?.KeepNext;
    }

    /// <summary>
    ///     Kinsoku プロパティを取得します。
    /// </summary>
    public static Kinsoku? ResolveKinsoku(this Paragraph p)
    {
        // Kinsoku is looked up through the same direct, level, numbering style, paragraph style
        // and defaults chain.
        var pp  = p.ParagraphProperties;
        var ppr = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;

        var numberingStyle = p.ResolveNumberingProperties()
                              .Level()
                              .Style();

        var existingStyle = pp
                           ?.Style() ??
                            p.DefaultParagraphStyle();

        var defaultProperty = p.GetDocumentDefaultParagraphProperties();

        // An explicit Kinsoku element at a higher step hides any lower one, whatever its Val says.
        return pp
               ?.Kinsoku ??
               ppr
              ?.Kinsoku ??
               numberingStyle
              ?.StyleParagraphProperties
               ?.Kinsoku ??
               existingStyle
              ?.StyleParagraphProperties
               ?.Kinsoku ??
               defaultProperty
              ?.Kinsoku;
    }

    /// <summary>
    ///     MirrorIndents プロパティを取得します。
    /// </summary>
    public static MirrorIndents? ResolveMirrorIndents(this Paragraph p)
    {
        // MirrorIndents follows the shared five-step order. The numbering level is checked before
        // either style.
        var pp  = p.ParagraphProperties;
        var ppr = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;

        var numberingStyle = p.ResolveNumberingProperties()
                              .Level()
                              .Style();

        var existingStyle = pp
                           ?.Style() ??
                            p.DefaultParagraphStyle();

        var defaultProperty = p.GetDocumentDefaultParagraphProperties();

        // The element found first wins. A MirrorIndents set only in the document defaults is
        // returned only when the direct, level and both style sources all lack it.
        return pp
               ?.MirrorIndents ??
               ppr
              ?.MirrorIndents ??
               numberingStyle
              ?.StyleParagraphProperties
               ?.MirrorIndents ??
               existingStyle
              ?.StyleParagraphProperties
               ?.MirrorIndents ??
               defaultProperty
              ?.MirrorIndents;
    }

    /// <summary>
    ///     NumberingProperties プロパティを取得します。
    /// </summary>
    public static NumberingProperties? ResolveNumberingProperties(this Paragraph p)
    {
        // Numbering is resolved without the numbering-level and numbering-style steps, because
        // those steps depend on this very result. Looking them up here would make the method call
        // itself.
        var pp = p.ParagraphProperties;

        // This is the same style fallback as the other resolvers. A paragraph with no properties
        // element is still checked against the default paragraph style for numbering.
        var existingStyle = pp
                           ?.Style() ??
                            p.DefaultParagraphStyle();

        var defaultProperty = p.GetDocumentDefaultParagraphProperties();

        // Direct numbering wins over the style's numbering, which wins over the defaults. So a
        // paragraph whose style carries numbering counts as numbered even with no numbering of its
        // own.
        return pp
               ?.NumberingProperties ??
               existingStyle
              ?.StyleParagraphProperties
               ?.NumberingProperties ??
               defaultProperty
              ?.NumberingProperties;
    }

    /// <summary>
    ///     OutlineLevel プロパティを取得します。
    /// </summary>
    public static OutlineLevel? ResolveOutlineLevel(this Paragraph p)
    {
        // OutlineLevel is resolved through the shared chain. The result is the element itself, not
        // a number, so callers read its Val.
        var pp  = p.ParagraphProperties;
        var ppr = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;

        var numberingStyle = p.ResolveNumberingProperties()
                              .Level()
                              .Style();

        var existingStyle = pp
                           ?.Style() ??
                            p.DefaultParagraphStyle();

        var defaultProperty = p.GetDocumentDefaultParagraphProperties();

        // A direct OutlineLevel hides one set on the numbering level or in any style. This holds
        // even when the two values differ.
        return pp
               ?.OutlineLevel ??
               ppr
              ?.OutlineLevel ??
               numberingStyle
              ?.StyleParagraphProperties
               ?.OutlineLevel ??
               existingStyle
              ?.StyleParagraphProperties
               ?.OutlineLevel ??
               defaultProperty
              ?.OutlineLevel;
    }

    /// <summary>
    ///     OverflowPunctuation プロパティを取得します。
    /// </summary>
    public static OverflowPunctuation? ResolveOverflowPunctuation(this Paragraph p)
    {
        // OverflowPunctuation uses the shared five-step order with no changes.
        var pp  = p.ParagraphProperties;
        var ppr = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;

        var numberingStyle = p.ResolveNumberingProperties()
                              .Level()
                              .Style();

        var existingStyle = pp
                           ?.Style() ??
                            p.DefaultParagraphStyle();

        var defaultProperty = p.GetDocumentDefaultParagraphProperties();

        return pp
               ?.OverflowPunctuation ??
               ppr
              ?.OverflowPunctuation ??
               numberingStyle
              ?.StyleParagraphProperties
               ?.OverflowPunctuation ??
               existingStyle
              ?.StyleParagraphProperties
               ?.OverflowPunctuation ??
               defaultProperty
              ?.OverflowPunctuation;
    }

    /// <summary>
    ///     PageBreakBefore プロパティを取得します。
    /// </summary>
    public static PageBreakBefore? ResolvePageBreakBefore(this Paragraph p)
    {
        // PageBreakBefore is resolved through the shared order. A direct element with Val false
        // stops the search before any style.
        var pp  = p.ParagraphProperties;
        var ppr = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;

        var numberingStyle = p.ResolveNumberingProperties()
                              .Level()
                              .Style();

        var existingStyle = pp
                           ?.Style() ??
                            p.DefaultParagraphStyle();

        var defaultProperty = p.GetDocumentDefaultParagraphProperties();

        // Null here means no source sets the element, which is not the same as a source turning it
        // off explicitly.
        return pp
               ?.PageBreakBefore ??
               ppr
              ?.PageBreakBefore ??
               numberingStyle
              ?.StyleParagraphProperties
               ?.PageBreakBefore ??
               existingStyle
              ?.StyleParagraphProperties
               ?.PageBreakBefore ??
               defaultProperty
              ?.PageBreakBefore;
    }

    /// <summary>
    ///     ParagraphBorders プロパティを取得します。
    /// </summary>
    public static ParagraphBorders? ResolveParagraphBorders(this Paragraph p)
    {
        // ParagraphBorders is resolved through the shared order as one whole element.
        var pp  = p.ParagraphProperties;
        var ppr = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;

        var numberingStyle = p.ResolveNumberingProperties()
                              .Level()
                              .Style();

        var existingStyle = pp
                           ?.Style() ??
                            p.DefaultParagraphStyle();

        var defaultProperty = p.GetDocumentDefaultParagraphProperties();

        // Borders are not merged edge by edge. For example, if the direct element has only a top
        // border, it is returned whole and hides a bottom border set in the style.
        return pp
               ?.ParagraphBorders ??
               ppr
              ?.ParagraphBorders ??
               numberingStyle
              ?.StyleParagraphProperties
               ?.ParagraphBorders ??
               existingStyle
              ?.StyleParagraphProperties
               ?.ParagraphBorders ??
               defaultProperty
              ?.ParagraphBorders;
    }

    /// <summary>
    ///     ParagraphMarkRunProperties プロパティを取得します。
    /// </summary>
    public static ParagraphMarkRunProperties? ResolveParagraphMarkRunProperties(this Paragraph p)
    {
        // Only the paragraph's own properties are read. No style, numbering or default source is
        // searched.
        var pp = p.ParagraphProperties;

        // A paragraph without a properties element gives null.
        return pp
            ?.ParagraphMarkRunProperties;
    }

    /// <summary>
    ///     ParagraphPropertiesChange プロパティを取得します。
    /// </summary>
    public static ParagraphPropertiesChange? ResolveParagraphPropertiesChange(this Paragraph p)
    {
        // This chain has no numbering-level step and no document-default step. It checks only
        // direct formatting, then the numbering style, then the paragraph style.
        var pp = p.ParagraphProperties;

        // The numbering style is still taken from the resolved numbering level, so
        // ResolveNumberingProperties runs here too.
        var numberingStyle = p.ResolveNumberingProperties()
                              .Level()
                              .Style();

        var existingStyle = pp
                           ?.Style() ??
                            p.DefaultParagraphStyle();

        // The first ParagraphPropertiesChange found is returned, with direct formatting first.
        return pp
               ?.ParagraphPropertiesChange ??
               numberingStyle
              ?.StyleParagraphProperties
               ?.ParagraphPropertiesChange ??
               existingStyle
              ?.StyleParagraphProperties
               ?.ParagraphPropertiesChange;
    }

    /// <summary>
    ///     SectionProperties プロパティを取得します。
    /// </summary>
    public static SectionProperties? ResolveSectionProperties(this Paragraph p)
    {
        // Only the paragraph's own properties are checked, and nothing is inherited from styles or
        // defaults.
        var pp = p.ParagraphProperties;

        // This is null unless the paragraph's own properties carry a SectionProperties child.
        return pp
            ?.SectionProperties;
    }

    /// <summary>
    ///     Shading プロパティを取得します。
    /// </summary>
    public static Shading? ResolveShading(this Paragraph p)
    {
        // Shading is resolved through the shared five-step order.
        var pp  = p.ParagraphProperties;
        var ppr = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;

        var numberingStyle = p.ResolveNumberingProperties()
                              .Level()
                              .Style();

        var existingStyle = pp
                           ?.Style() ??
                            p.DefaultParagraphStyle();

        var defaultProperty = p.GetDocumentDefaultParagraphProperties();

        // The whole Shading element from the first source that has one is returned. Its fill and
        // pattern are not combined with a lower source's values.
        return pp
               ?.Shading ??
               ppr
              ?.Shading ??
               numberingStyle
              ?.StyleParagraphProperties
               ?.Shading ??
               existingStyle
              ?.StyleParagraphProperties
               ?.Shading ??
               defaultProperty
              ?.Shading;
    }

    /// <summary>
    ///     SnapToGrid プロパティを取得します。
    /// </summary>
    public static SnapToGrid? ResolveSnapToGrid(this Paragraph p)
    {
        // SnapToGrid follows the shared order. The numbering level comes before both styles.
        var pp  = p.ParagraphProperties;
        var ppr = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;

        var numberingStyle = p.ResolveNumberingProperties()
                              .Level()
                              .Style();

        var existingStyle = pp
                           ?.Style() ??
                            p.DefaultParagraphStyle();

        var defaultProperty = p.GetDocumentDefaultParagraphProperties();

        return pp
               ?.SnapToGrid ??
               ppr
              ?.SnapToGrid ??
               numberingStyle
              ?.StyleParagraphProperties
               ?.SnapToGrid ??
               existingStyle
              ?.StyleParagraphProperties
               ?.SnapToGrid ??
               defaultProperty
              ?.SnapToGrid;
    }

    /// <summary>
    ///     SpacingBetweenLines プロパティを取得します。
    /// </summary>
    public static SpacingBetweenLines? ResolveSpacingBetweenLines(this Paragraph p)
    {
        // SpacingBetweenLines is resolved through the shared five-step order.
        var pp  = p.ParagraphProperties;
        var ppr = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;

        var numberingStyle = p.ResolveNumberingProperties()
                              .Level()
                              .Style();

        var existingStyle = pp
                           ?.Style() ??
                            p.DefaultParagraphStyle();

        var defaultProperty = p.GetDocumentDefaultParagraphProperties();

        // Before, after and line values are not merged across sources. For example, a direct
        // element with only After set is returned whole and hides a Line value set in the
        // paragraph style.
        return pp
               ?.SpacingBetweenLines ??
               ppr
              ?.SpacingBetweenLines ??
               numberingStyle
              ?.StyleParagraphProperties
               ?.SpacingBetweenLines ??
               existingStyle
              ?.StyleParagraphProperties
               ?.SpacingBetweenLines ??
               defaultProperty
              ?.SpacingBetweenLines;
    }

    /// <summary>
    ///     SuppressAutoHyphens プロパティを取得します。
    /// </summary>
    public static SuppressAutoHyphens? ResolveSuppressAutoHyphens(this Paragraph p)
    {
        // SuppressAutoHyphens uses the shared direct, level, numbering style, paragraph style and
        // defaults chain.
        var pp  = p.ParagraphProperties;
        var ppr = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;

        var numberingStyle = p.ResolveNumberingProperties()
                              .Level()
                              .Style();

        var existingStyle = pp
                           ?.Style() ??
                            p.DefaultParagraphStyle();

        var defaultProperty = p.GetDocumentDefaultParagraphProperties();

        return pp
               ?.SuppressAutoHyphens ??
               ppr
              ?.SuppressAutoHyphens ??
               numberingStyle
              ?.StyleParagraphProperties
               ?.SuppressAutoHyphens ??
               existingStyle
              ?.StyleParagraphProperties
               ?.SuppressAutoHyphens ??
               defaultProperty
              ?.SuppressAutoHyphens;
    }

    /// <summary>
    ///     SuppressLineNumbers プロパティを取得します。
    /// </summary>
    public static SuppressLineNumbers? ResolveSuppressLineNumbers(this Paragraph p)
    {
        // SuppressLineNumbers uses the same chain. An explicit element at any step hides all later
        // steps.
        var pp  = p.ParagraphProperties;
        var ppr = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;

        var numberingStyle = p.ResolveNumberingProperties()
                              .Level()
                              .Style();

        var existingStyle = pp
                           ?.Style() ??
                            p.DefaultParagraphStyle();

        var defaultProperty = p.GetDocumentDefaultParagraphProperties();

        return pp
               ?.SuppressLineNumbers ??
               ppr
              ?.SuppressLineNumbers ??
               numberingStyle
              ?.StyleParagraphProperties
               ?.SuppressLineNumbers ??
               existingStyle
              ?.StyleParagraphProperties
               ?.SuppressLineNumbers ??
               defaultProperty
              ?.SuppressLineNumbers;
    }

    /// <summary>
    ///     SuppressOverlap プロパティを取得します。
    /// </summary>
    public static SuppressOverlap? ResolveSuppressOverlap(this Paragraph p)
    {
        // SuppressOverlap is resolved through the shared five-step order.
        var pp  = p.ParagraphProperties;
        var ppr = p.ResolveNumberingProperties().Level()?.PreviousParagraphProperties;

        var numberingStyle = p.ResolveNumberingProperties()
                              .Level()
                              .Style();

        var existingStyle = pp
                           ?.Style() ??
                            p.DefaultParagraphStyle();

        var defaultProperty = p.GetDocumentDefaultParagraphProperties();

        // The result is the first SuppressOverlap element found, or null when none of the five
        // sources sets it.
        return pp
               ?.SuppressOverlap ??
               ppr
              ?.SuppressOverlap ??
               numberingStyle
              ?.StyleParagraphProperties
               ?.SuppressOverlap ??
               existingStyle
              ?.StyleParagraphProperties
               ?.SuppressOverlap ??
               defaultProperty
              ?.SuppressOverlap;
    }
}
