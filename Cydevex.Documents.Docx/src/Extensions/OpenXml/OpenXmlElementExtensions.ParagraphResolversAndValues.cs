/*
 * Resolves effective paragraph formatting for Word paragraphs and reads typed values out of
 * paragraph-level elements. Each Resolve method gathers five candidate property sources for one
 * paragraph and returns the first one that carries the requested child element. Direct formatting
 * beats the numbering level, which beats the numbering level's style, then the paragraph's own or
 * default style, then the document defaults. The accessors further down turn nullable OpenXML
 * attributes into plain nullable .NET values, keeping null for "not present" where the element or
 * attribute is missing. The Indentation helpers parse string twip values and convert some of them
 * to inches.
 */
using DocumentFormat.OpenXml.Wordprocessing;

namespace Cydevex.Documents.Docx.Extensions.OpenXml
{
    public static partial class OpenXmlElementExtensions
    {
        /// <summary>
        /// Returns the first Tabs element found along the precedence chain, or null if no source
        /// has one. The whole element comes from one level, so tab stops from a lower level are not
        /// merged with those above it.
        /// </summary>
        public static Tabs? ResolveTabs(this Paragraph p)
        {
            var paragraphProperty = p.ParagraphProperties;
            // Resolves the numbering properties attached to the paragraph and then their level.
            // numberingLevel may be null, which the later ?. accesses allow for.
            var numberingLevel = p.ResolveNumberingProperties().Level();
            var numLevelParagraphProperties = numberingLevel?.PreviousParagraphProperties;
            // Style() is called without ?., so the null-level case is left to that extension. Its
            // result is the style tied to the numbering level, and it is checked ahead of the
            // paragraph's own style.
            var paragraphStyle = numberingLevel.Style();
            // When the paragraph has no properties element, or Style() yields null, the document's
            // default paragraph style stands in, so a plain paragraph still picks up style-level
            // formatting.
            var styleParagraphProperty = paragraphProperty?.Style() ?? p.DefaultParagraphStyle();
            // The document defaults are reached through the paragraph, so they also apply when
            // it has no ParagraphProperties element.
            var defaultParagraphProperty = p.GetDocumentDefaultParagraphProperties();

            // If the paragraph has no Tabs but its numbering level's paragraph properties do,
            // those are returned and both style levels and the defaults are ignored. All five
            // sources are computed before this chain runs, so the numbering and style lookups
            // happen even when the direct value wins.
            return paragraphProperty?.Tabs
                    ?? numLevelParagraphProperties?.Tabs
                    ?? paragraphStyle?.StyleParagraphProperties?.Tabs
                    ?? styleParagraphProperty?.StyleParagraphProperties?.Tabs
                    ?? defaultParagraphProperty?.Tabs
                    ;
        }
        /// <summary>
        /// Same five-source chain as ResolveTabs, applied to the TextAlignment element; null means
        /// no source sets it.
        /// </summary>
        public static TextAlignment? ResolveTextAlignment(this Paragraph p)
        {
            var paragraphProperty = p.ParagraphProperties;
            var numberingLevel = p.ResolveNumberingProperties().Level();
            var numLevelParagraphProperties = numberingLevel?.PreviousParagraphProperties;
            var paragraphStyle = numberingLevel.Style();
            var styleParagraphProperty = paragraphProperty?.Style() ?? p.DefaultParagraphStyle();
            var defaultParagraphProperty = p.GetDocumentDefaultParagraphProperties();

            return paragraphProperty?.TextAlignment
                    ?? numLevelParagraphProperties?.TextAlignment
                    ?? paragraphStyle?.StyleParagraphProperties?.TextAlignment
                    ?? styleParagraphProperty?.StyleParagraphProperties?.TextAlignment
                    ?? defaultParagraphProperty?.TextAlignment
                    ;
        }
        /// <summary>
        /// Same chain for TextBoxTightWrap; a setting on the numbering level overrides any style,
        /// but never the paragraph's own properties.
        /// </summary>
        public static TextBoxTightWrap? ResolveTextBoxTightWrap(this Paragraph p)
        {
            var paragraphProperty = p.ParagraphProperties;
            var numberingLevel = p.ResolveNumberingProperties().Level();
            var numLevelParagraphProperties = numberingLevel?.PreviousParagraphProperties;
            var paragraphStyle = numberingLevel.Style();
            var styleParagraphProperty = paragraphProperty?.Style() ?? p.DefaultParagraphStyle();
            var defaultParagraphProperty = p.GetDocumentDefaultParagraphProperties();

            return paragraphProperty?.TextBoxTightWrap
                    ?? numLevelParagraphProperties?.TextBoxTightWrap
                    ?? paragraphStyle?.StyleParagraphProperties?.TextBoxTightWrap
                    ?? styleParagraphProperty?.StyleParagraphProperties?.TextBoxTightWrap
                    ?? defaultParagraphProperty?.TextBoxTightWrap
                    ;
        }
        /// <summary>
        /// Same chain for TextDirection, returning the element from the highest-priority source
        /// that has one.
        /// </summary>
        public static TextDirection? ResolveTextDirection(this Paragraph p)
        {
            var paragraphProperty = p.ParagraphProperties;
            var numberingLevel = p.ResolveNumberingProperties().Level();
            var numLevelParagraphProperties = numberingLevel?.PreviousParagraphProperties;
            var paragraphStyle = numberingLevel.Style();
            var styleParagraphProperty = paragraphProperty?.Style() ?? p.DefaultParagraphStyle();
            var defaultParagraphProperty = p.GetDocumentDefaultParagraphProperties();

            return paragraphProperty?.TextDirection
                    ?? numLevelParagraphProperties?.TextDirection
                    ?? paragraphStyle?.StyleParagraphProperties?.TextDirection
                    ?? styleParagraphProperty?.StyleParagraphProperties?.TextDirection
                    ?? defaultParagraphProperty?.TextDirection
                    ;
        }
        /// <summary>
        /// Same chain for TopLinePunctuation; the element is returned as found, without reading its
        /// value.
        /// </summary>
        public static TopLinePunctuation? ResolveTopLinePunctuation(this Paragraph p)
        {
            var paragraphProperty = p.ParagraphProperties;
            var numberingLevel = p.ResolveNumberingProperties().Level();
            var numLevelParagraphProperties = numberingLevel?.PreviousParagraphProperties;
            var paragraphStyle = numberingLevel.Style();
            var styleParagraphProperty = paragraphProperty?.Style() ?? p.DefaultParagraphStyle();
            var defaultParagraphProperty = p.GetDocumentDefaultParagraphProperties();

            return paragraphProperty?.TopLinePunctuation
                    ?? numLevelParagraphProperties?.TopLinePunctuation
                    ?? paragraphStyle?.StyleParagraphProperties?.TopLinePunctuation
                    ?? styleParagraphProperty?.StyleParagraphProperties?.TopLinePunctuation
                    ?? defaultParagraphProperty?.TopLinePunctuation
                    ;
        }
        /// <summary>
        /// Same chain for WidowControl. Pair it with the on/off style of accessor below to get a
        /// bool, since a bare element means on.
        /// </summary>
        public static WidowControl? ResolveWidowControl(this Paragraph p)
        {
            var paragraphProperty = p.ParagraphProperties;
            var numberingLevel = p.ResolveNumberingProperties().Level();
            var numLevelParagraphProperties = numberingLevel?.PreviousParagraphProperties;
            var paragraphStyle = numberingLevel.Style();
            var styleParagraphProperty = paragraphProperty?.Style() ?? p.DefaultParagraphStyle();
            var defaultParagraphProperty = p.GetDocumentDefaultParagraphProperties();

            return paragraphProperty?.WidowControl
                    ?? numLevelParagraphProperties?.WidowControl
                    ?? paragraphStyle?.StyleParagraphProperties?.WidowControl
                    ?? styleParagraphProperty?.StyleParagraphProperties?.WidowControl
                    ?? defaultParagraphProperty?.WidowControl
                    ;
        }
        /// <summary>
        /// Same chain for WordWrap. The returned element is the OpenXML node itself, so reading its
        /// Val is left to the caller.
        /// </summary>
        public static WordWrap? ResolveWordWrap(this Paragraph p)
        {
            var paragraphProperty = p.ParagraphProperties;
            var numberingLevel = p.ResolveNumberingProperties().Level();
            var numLevelParagraphProperties = numberingLevel?.PreviousParagraphProperties;
            var paragraphStyle = numberingLevel.Style();
            var styleParagraphProperty = paragraphProperty?.Style() ?? p.DefaultParagraphStyle();
            var defaultParagraphProperty = p.GetDocumentDefaultParagraphProperties();

            return paragraphProperty?.WordWrap
                    ?? numLevelParagraphProperties?.WordWrap
                    ?? paragraphStyle?.StyleParagraphProperties?.WordWrap
                    ?? styleParagraphProperty?.StyleParagraphProperties?.WordWrap
                    ?? defaultParagraphProperty?.WordWrap
                    ;
        }

        /// <summary>
        /// The simple on/off accessors below return null when the element is absent and true when it
        /// has no Val attribute, so callers can tell "not set" apart from false.
        /// </summary>
        public static bool? AdjustRightIndent(this AdjustRightIndent? e)
            => e is null ? null : e.Val?.HasValue is true ? e.Val.Value : true;
        /// <summary>
        /// For example, a bare AutoSpaceDE element yields true, while one with Val set to false
        /// yields false.
        /// </summary>
        public static bool? AutoSpaceDE(this AutoSpaceDE? e)
            => e is null ? null : e.Val?.HasValue is true ? e.Val.Value : true;
        public static bool? AutoSpaceDN(this AutoSpaceDN? e)
            => e is null ? null : e.Val?.HasValue is true ? e.Val.Value : true;
        public static bool? ContextualSpacing(this ContextualSpacing? e)
            => e is null ? null : e.Val?.HasValue is true ? e.Val.Value : true;
        /// <summary>
        /// FrameProperties accessors read attributes rather than child elements. Unlike the on/off
        /// helpers, a missing AnchorLock attribute gives null instead of true, and a null frame
        /// also gives null.
        /// </summary>
        public static bool? AnchorLock(this FrameProperties? e)
            => e?.AnchorLock?.HasValue is true ? e.AnchorLock.Value : null;
        public static DropCapLocationValues? DropCap(this FrameProperties? e)
            => e?.DropCap?.HasValue is true ? e.DropCap.Value : null;
        /// <summary>
        /// Height, Lines and the enum-valued attributes are already typed on the element and are
        /// unwrapped as they are.
        /// </summary>
        public static uint? Height(this FrameProperties? e)
            => e?.Height?.HasValue is true ? e.Height.Value : null;
        public static HeightRuleValues? HeightType(this FrameProperties? e)
            => e?.HeightType?.HasValue is true ? e.HeightType.Value : null;
        public static HorizontalAnchorValues? HorizontalPosition(this FrameProperties? e)
            => e?.HorizontalPosition?.HasValue is true ? e.HorizontalPosition.Value : null;
        /// <summary>
        /// HorizontalSpace, VerticalSpace, Width, X and Y are stored as strings and parsed with
        /// double.TryParse under the current culture. Text that does not parse yields null, the
        /// same as an absent attribute.
        /// </summary>
        public static double? HorizontalSpace(this FrameProperties? e)
            => e?.HorizontalSpace?.HasValue is true && double.TryParse(e.HorizontalSpace.Value, out var v) ? v : null;
        public static int? Lines(this FrameProperties? e)
            => e?.Lines?.HasValue is true ? e.Lines.Value : null;
        public static VerticalAnchorValues? VerticalPosition(this FrameProperties? e)
            => e?.VerticalPosition?.HasValue is true ? e.VerticalPosition.Value : null;
        public static double? VerticalSpace(this FrameProperties? e)
            => e?.VerticalSpace?.HasValue is true && double.TryParse(e.VerticalSpace.Value, out var v) ? v : null;
        public static double? Width(this FrameProperties? e)
            => e?.Width?.HasValue is true && double.TryParse(e.Width.Value, out var v) ? v : null;
        public static TextWrappingValues? Wrap(this FrameProperties? e)
            => e?.Wrap?.HasValue is true ? e.Wrap.Value : null;
        public static double? X(this FrameProperties? e)
            => e?.X?.HasValue is true && double.TryParse(e.X.Value, out var v) ? v : null;
        public static HorizontalAlignmentValues? XAlign(this FrameProperties? e)
            => e?.XAlign?.HasValue is true ? e.XAlign.Value : null;
        public static double? Y(this FrameProperties? e)
            => e?.Y?.HasValue is true && double.TryParse(e.Y.Value, out var v) ? v : null;
        public static VerticalAlignmentValues? YAlign(this FrameProperties? e)
            => e?.YAlign?.HasValue is true ? e.YAlign.Value : null;
        /// <summary>
        /// Gives the net left edge of the first line as left minus hanging, divided by 1440;
        /// FirstLine is not taken into account. For Left=720 and Hanging=360 that is 0.5 - 0.25 =
        /// 0.25, an inch value for twip input.
        /// </summary>
        public static double? GetIndentationInPoint(this Indentation? ind)
        {
            if (ind is null) return default;
            // A missing or unparseable Left or Hanging counts as 0, so only a null element returns
            // null.
            var left = double.TryParse(ind.Left?.Value, out var l) ? l : 0;
            var hanging = double.TryParse(ind.Hanging?.Value, out var h) ? h : 0;
            var indentLeft = left / 1440;
            // A hanging indent pulls the first line back toward the margin, hence the sign flip
            // before it is added to the left indent.
            var hangingDiff = (-1 * hanging) / 1440;
            return indentLeft + hangingDiff;
        }
        /// <summary>
        /// Returns the raw Left value with no unit conversion. As in the other getters, a missing
        /// or unparseable attribute gives 0 rather than null, so 0 cannot tell "unset" apart from
        /// "zero".
        /// </summary>
        public static double? GetLeft(this Indentation? ind)
        {
            if (ind is null) return default;
            var left = double.TryParse(ind.Left?.Value, out var l) ? l : 0;
            return left;
        }
        /// <summary>
        /// Right is returned raw like Left; with a null element every getter here returns null
        /// before any parsing.
        /// </summary>
        public static double? GetRight(this Indentation? ind)
        {
            if (ind is null) return default;
            var right = double.TryParse(ind.Right?.Value, out var r) ? r : 0;
            return right;
        }
        public static double? GetFirstLine(this Indentation? ind)
        {
            if (ind is null) return default;
            var firstLine = double.TryParse(ind.FirstLine?.Value, out var f) ? f : 0;
            return firstLine;
        }
        /// <summary>
        /// Hanging is read on its own here, with no check against FirstLine and no sign change,
        /// unlike its use in GetIndentationInPoint.
        /// </summary>
        public static double? GetHanging(this Indentation? ind)
        {
            if (ind is null) return default;
            var hanging = double.TryParse(ind.Hanging?.Value, out var h) ? h : 0;
            return hanging;
        }
        /// <summary>
        /// Parses Left the same way as GetLeft, then divides by 1440 twips per inch, so 2880
        /// becomes 2.0. Hanging is not subtracted, unlike in GetIndentationInPoint.
        /// </summary>
        public static double? GetAbsoluteLeftInInches(this Indentation? ind)
        {
            if (ind is null) return default;
            var left = double.TryParse(ind.Left?.Value, out var l) ? l : 0;
            return left / 1440;
        }
    }
}
